namespace PritaRen.Core.Services
{
    /// <summary>
    /// The callback signature; used by SGX to broadcast
    /// back to DLL SRV.
    /// </summary>
    /// <param name="eventID"></param>
    /// <param name="pPayload"></param>
    public delegate void CPCallback(EEventId eventID, System.IntPtr pPayload);
}
