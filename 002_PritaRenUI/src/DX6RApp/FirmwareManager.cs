/*
 * Holds the version reported by the CP and compares it with the firmware version this app
 * supports, and performs CP firmware updates from a .sax file read either from the app's assets or
 * from a file path. Both update entry points read the whole stream into a byte array and hand it
 * to PerformUpdate. PerformUpdate switches the CP into bootloader mode if needed, waits, copies
 * the blob into unmanaged memory and passes it with a progress callback to the native update call.
 * Every failure, including exceptions, becomes a false result.
 */
using PritaRen.Core;
using PritaRen.Core.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Android.Content;
using Console = System.Console;

namespace PritaRen.UI.DX6RApp
{
    public class FirmwareManager : IFirmwareManager
    {
        public static readonly uint FIRMWARE_SUPPORTED_MAJOR = 2;
        public static readonly uint FIRMWARE_SUPPORTED_MINOR = 3;
        public static readonly uint FIRMWARE_SUPPORTED_BUILD = 0;

        private static readonly string FIRMWARE_FILE_PATH = "Firmware/firmware.sax";
        /// <summary>
        /// Shape of the progress callback whose function pointer is handed to the native update
        /// call.
        /// </summary>
        private delegate void sg3_progress_callback_t(float progress);

        /// <summary>
        /// Used only by UpdateCP, to open the firmware file in the app's assets.
        /// </summary>
        private Context _context;

        public FirmwareManager(Context context)
        {
            _context = context;
        }

        public string InstalledFirmwareVersion
        {
            // Formats minor and build with two digits, so 2.3.0 becomes "2.03.00"; returns an
            // empty string while no CP version is known.
            get { return CPVersionInfo == null ? "" : $"{CPVersionInfo.FirmwareMajor}.{CPVersionInfo.FirmwareMinor:D2}.{CPVersionInfo.FirmwareBuild:D2}"; }
        }

        public string SupportedFirmwareVersion
        {
            get { return $"{FIRMWARE_SUPPORTED_MAJOR}.{FIRMWARE_SUPPORTED_MINOR:D2}.{FIRMWARE_SUPPORTED_BUILD:D2}"; }
        }
        /// <summary>
        /// Null means no CP version is known: it starts null, and SetCPNotPresent clears it.
        /// </summary>
        public VersionData CPVersionInfo { get; private set; }

        public bool IsCPSupported()
        {
            if (CPVersionInfo == null)
                return false;
            // Supported means the CP firmware is at least the supported version; see IsNewer.
            return IsNewer(CPVersionInfo);
        }

        /// <summary>
        /// Returns true when the other version is equal to or later than the supported one, not
        /// only when it is later.
        /// </summary>
        public bool IsNewer(VersionData other)
        {
            // Packs the version as major<<16 | minor<<8 | build, so 2.3.0 gives 0x020300 and
            // compares as one number; 2.2.9 gives 0x020209, which is smaller, so the result is
            // false.
            uint localFirmware = ((FIRMWARE_SUPPORTED_MAJOR << 8 | FIRMWARE_SUPPORTED_MINOR) << 8 | FIRMWARE_SUPPORTED_BUILD);
            uint otherFirmware = other.FirmwareMajor;
            otherFirmware <<= 8;
            otherFirmware |= other.FirmwareMinor;
            otherFirmware <<= 8;
            otherFirmware |= other.FirmwareBuild;
            if (localFirmware > otherFirmware)
                return false;
            return true;
        }

        public void SetCPVersionInfo(VersionData versionInfo)
        {
            CPVersionInfo = versionInfo;
        }

        public void SetCPNotPresent()
        {
            CPVersionInfo = null;
        }

#pragma warning disable IDE0060
        /// <summary>
        /// NoOptimization keeps this method as it is, because its delegate is handed to native
        /// code as a progress callback; the progress, in percent, goes to the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization)]
        private void CPUpdateProgressCallback(float progress)
        {
            Console.WriteLine("CP update progress {0:0}%", progress);
        }
#pragma warning restore

        public byte[] ReadFile(Stream stream)
        {
            List<byte> contents = new List<byte>();
            // ReadChunk returns 0 at end of stream, which ends the loop; an empty stream yields an
            // empty array.
            int bytesRead = ReadChunk(stream, contents);
            while (bytesRead > 0)
            {
                bytesRead = ReadChunk(stream, contents);
            }
            return contents.ToArray();
        }

        private int ReadChunk(Stream stream, List<byte> contents)
        {
            byte[] buffer = new byte[1024];
            int bytesRead = stream.Read(buffer, 0, 1024);
            // Only the bytesRead bytes actually filled are appended, not the whole 1024-byte
            // buffer.
            ArraySegment<byte> chunk = new ArraySegment<byte>(buffer, 0, bytesRead);
            contents.AddRange(chunk.ToArray());
            return bytesRead;
        }

        /// <summary>
        /// Use this to update the CP from a firmware .sax file that was copied somewhere
        /// the phone can access, like the Downloads folder.
        /// </summary>
        /// <param name="filepath">Filepath of the file to use for the update.</param>
        /// <returns>True if the update was successful or false otherwise.</returns>
        public async Task<bool> UpdateCPFromFile(string filepath)
        {
            bool ret = false;
            Stream saxStream = null;
            try
            {
                using (Stream stream = File.OpenRead(filepath))
                {
                    saxStream = stream;
                    byte[] blob = ReadFile(saxStream);
                    ret = await PerformUpdate(blob, (uint)blob.Length);
                }
            }
            catch
            {
                // Any exception, such as a missing file or a failed read, is reported as false.
                ret = false;
            }
            finally
            {
                if (saxStream != null)
                    saxStream.Close();
            }
            return ret;
        }

        /// <summary>
        /// Updates the CP with the firmware embedded in the app's assets.
        /// </summary>
        /// <returns>True if the update was successful or false otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoOptimization)]
        public async Task<bool> UpdateCP()
        {
            bool ret = false;
            Stream saxStream = null;
            try
            {
                saxStream = _context.Assets.Open(FIRMWARE_FILE_PATH);
                byte[] blob = ReadFile(saxStream);
                ret = await PerformUpdate(blob, (uint)blob.Length);
            }
            catch
            {
                ret = false;
            }
            finally
            {
                if (saxStream != null)
                    saxStream.Close();
            }
            return ret;
        }

        protected async Task<bool> PerformUpdate(byte[] saxBlob, uint blobLen)
        {
            // The switch to the bootloader is requested only when the CP is not already in it.
            FWMode fwMode = CPApi.getFWMode();

            if (fwMode != FWMode.Bootloader)
            {
                CPServiceError executeError = CPApi.executeBootloader();
                if (CPVersionInfo != null)
                {
                    // The result of executeBootloader is checked only for known versions from
                    // 1.1.11 on. For older or unknown versions, the update continues even if the
                    // switch failed.
                    if (new Version(CPVersionInfo.FirmwareMajor, CPVersionInfo.FirmwareMinor, CPVersionInfo.FirmwareBuild) >= new Version(1, 1, 11))
                    {
                        if (executeError != CPServiceError.Succeed)
                        {
                            Console.WriteLine("ERROR: Error switching to bootloader mode");
                            return false;
                        }
                    }
                }
            }
            // give cp some time to restart into bootloader mode
            Console.WriteLine("Restarting CP into bootloader mode...");
            // The two-second wait happens even when the CP was already in bootloader mode.
            await Task.Delay(2000);

            Console.WriteLine("Updating CP...");
            // The native call takes a pointer, so the blob is copied to unmanaged memory. The
            // memory is freed right after the call returns.
            IntPtr bufferPtr = Marshal.AllocHGlobal(saxBlob.Length);
            Marshal.Copy(saxBlob, 0, bufferPtr, saxBlob.Length);

            CPServiceError res = UpdateUsingSaxBlob(CPUpdateProgressCallback, (int)blobLen, bufferPtr);
            Marshal.FreeHGlobal(bufferPtr);
            Console.WriteLine("Finished CP update {0}, waiting 1 second to complete", res);
            // On success, waits one more second before reporting true.
            if (res != CPServiceError.Succeed)
                return false;

            await Task.Delay(1000);
            return true;
        }

        private static CPServiceError UpdateUsingSaxBlob(sg3_progress_callback_t callback, int blobLen, IntPtr blobPtr)
        {
            try
            {
                // The function pointer does not keep the delegate alive. GC.KeepAlive after the
                // native call keeps the delegate from being collected while native code may still
                // call it.
                IntPtr ptr = Marshal.GetFunctionPointerForDelegate(callback);
                var res = CPApi.updateUsingSaxFile(blobPtr, blobLen, ptr);
                GC.KeepAlive(callback);
                return res;
            }
            catch
            {
                // Exceptions from the native call come back as ErrorUpdateFail, so PerformUpdate
                // returns false.
                return CPServiceError.ErrorUpdateFail;
            }
        }
    }
}
