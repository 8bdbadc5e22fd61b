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
        Throttle = GLUE_RAW_THROTTLE, Push = GLUE_RAW_STEERING, Steering = GLUE_RAW_KNOB, CONDITIONAL = GLUE_RAW_KNOB, // CPService's calibration order 2,3,1; the knob centers
    }
}
