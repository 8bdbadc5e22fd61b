/*
 * Warning codes; duplicate model match is the only one, value 0.
 */
namespace PritaRen.Core.Services
{
    public enum EWarning : int
    {
        DuplicateModelMatch = 0,
    }
}
