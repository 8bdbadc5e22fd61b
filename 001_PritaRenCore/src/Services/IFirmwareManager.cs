/*
 * Tracks installed versus supported CP firmware versions and runs asynchronous updates, from the
 * default source or a file path, each returning a Task<bool>.
 */
using System.Threading.Tasks;

namespace PritaRen.Core.Services
{
    public interface IFirmwareManager
    {
        string InstalledFirmwareVersion { get; }
        string SupportedFirmwareVersion { get; }

        bool IsCPSupported();
        void SetCPVersionInfo(VersionData versionInfo);
        void SetCPNotPresent();

        Task<bool> UpdateCP();
        Task<bool> UpdateCPFromFile(string filepath);

    }
}
