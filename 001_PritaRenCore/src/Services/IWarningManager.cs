/*
 * Maps an EWarning value to a description string.
 */
namespace PritaRen.Core.Services
{
    public interface IWarningManager
    {
        string GetWarningDescription(EWarning warning);
    }
}
