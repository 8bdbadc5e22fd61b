/*
 * Supplies the default user, drive mode, model and mix names as localized strings.
 */
namespace PritaRen.Core.Services
{
    public interface ILocalizedStringService
    {
        string DefaultUsername { get; }
        string DefaultDriveModeName { get; }
        string DefaultModelName { get; }
        string DefaultMixName { get; }
    }
}
