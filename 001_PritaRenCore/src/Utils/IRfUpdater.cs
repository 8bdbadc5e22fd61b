using System;
using System.Threading.Tasks;

namespace PritaRen.Core.Utils
{
    /// <summary>
    /// Legacy is set to 15 on its own, away from the run 0 to 3.
    /// </summary>
    public enum RfModType
    {
        Unknown = 0,
        O_Module = 1,
        P_Module = 2,
        TI_Module = 3,
        Legacy = 15
    }

    /// <summary>
    /// This interface provides an abstraction layer between the app layer and the RF Driver
    /// layer. It exposes all the functionality needed to detect, compare, update, and gather and store information about the
    /// RF Module's firmware.
    /// </summary>
    public interface IRfUpdater
    {
        /// <summary>
        /// Checks to see if RFModule is up to date. Needs to be called after connecting to the transmitter.
        /// </summary>
        /// <returns>
        /// Boolean var for if RF Module is up to date
        /// </returns>
        bool RfModIsUpToDate();

        /// <summary>
        /// Gets the embedded string for version. Requires no connection to the transmitter.
        /// </summary>
        /// <returns>String Val for embedded Version</returns>
        string EmbeddedRfVersionString();

        /// <summary>
        /// Gets the byte stream of the embedded file. This is the contents of the .Stx file.
        /// </summary>
        /// <returns>The Byte stream for the embedded Stx Firmware</returns>
        byte[] ExtractStxFile();

        /// <summary>
        /// Method to call when needing to update the RF Module, an Asynchronous task is used when updating,
        /// because of this it will match platform threading model. The Update Process will return a boolean
        /// when complete that will determine if it was successful.
        /// </summary>
        /// <returns>Bool success</returns>
        Task<bool> UpdateFirmware();

        /// <summary>
        /// Method to update the RF Module firmware from an external .Stx file.
        /// </summary>
        /// <param name="filepath">file path of the Stx file to update to</param>
        Task<bool> UpdateFirmwareFromFile(string filepath);

        // Event generated to notify listeners that a firmware update has progressed.
        event EventHandler<int> ProgressUpdated;
    }
}
