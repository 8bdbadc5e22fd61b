namespace PritaRen.Core
{
    /// <summary>
    /// The member names and their trailing comments do not agree; go by the value.
    /// </summary>
    public enum EGlueIndex : byte
    {
        GLUE_RAW_NOT_USED = 0,
        GLUE_RAW_KNOB,          //PITA_KNOB
        GLUE_RAW_THROTTLE,      //WHEEL_STICK
        GLUE_RAW_STEERING,      //THROTTLE_STICK
    }
}
