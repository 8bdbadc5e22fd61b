/*
 * Saves an object's public values under a key and loads stored values back into an existing
 * object.
 */
using MvvmCross.Platform;

namespace PritaRen.Core.Services
{
    public interface IPersistenceService
    {
        bool PopulateInto(string key, object target);
        void SavePublicValues(string key, object source);
    }
}
