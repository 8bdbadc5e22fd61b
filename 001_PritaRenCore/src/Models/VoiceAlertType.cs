namespace PritaRen.Core.Models
{
    // This is a list of enumerated values used by the SGX
    // to map to TelemetryIds in the model files.
    //
    // The values represent integers in the SGX side,
    // but we names brought over from the AlertSettings table
    // because they are a cleaner list of names that don't
    // require mapping.
    public enum VoiceAlertType : int
    {
        //Timer is being handled as custom for now - no actual SGX enumeration
        Timer = 0,
        /// <summary>
        /// The values after RPM = 1 continue up to EscCurrent = 8.
        /// </summary>
        RPM = 1,
        RxVoltage,
        Temperature,
        TxVoltage,
        IdleUp,
        FlightPackVoltage,
        Speed,
        EscCurrent
    }
}
