namespace PritaRen.Core
{
    /// <summary>
    /// Byte-sized IDs shared with the device; values are fixed by the device table, so never
    /// renumber or insert members mid-block.
    /// </summary>
    public enum ECPSIDS : byte
    {
        /* Use ID_INHIBIT to terminate channel sequencing.
         * ID_INHIBIT is TRUE ID, not described in dispatch.tbl.
         * Place ID_INHIBIT at the end of Empty channels check.
         */
        ID_INHIBIT = 0x00, //is zero otherwise disabled

        /* Servo Channels */
        ID_SERVO_1 = 0x01,
        /// <summary>
        /// Implicit values continue from ID_SERVO_1, giving ID_SERVO_7 = 0x07.
        /// </summary>
        ID_SERVO_2,
        ID_SERVO_3,
        ID_SERVO_4,
        ID_SERVO_5,
        ID_SERVO_6,
        ID_SERVO_7,
        /* maps servo inputs to outputs */
        ID_SERVO_BASE = ID_SERVO_1,
        ID_SERVO_LAST = ID_SERVO_7,
        /// <summary>
        /// Count of servo channels: 0x07 - 0x01 + 1 = 7.
        /// </summary>
        ID_SERVO_INDEX = ID_SERVO_LAST - ID_SERVO_BASE + 1, /* For object indexing */

        /* Servo Channel Names */
        ID_SXNAME_STR = ID_SERVO_1,
        ID_SXNAME_THR = ID_SERVO_2,
        ID_SXNAME_AUX1 = ID_SERVO_3,
        ID_SXNAME_AUX2 = ID_SERVO_4,
        ID_SXNAME_AUX3 = ID_SERVO_5,
        ID_SXNAME_AUX4 = ID_SERVO_6,
        ID_SXNAME_AUX5 = ID_SERVO_7,

        /* Max servo channel ID value */
        ID_SERVO_MAX = 7,

        /* Max servo channel ID for mixers */
        ID_SERVO_MIX_MAX = 7,

        /* Channel Output Channels */
        ID_CHANOUT_STR = 0x20,
        ID_CHANOUT_THR,
        ID_CHANOUT_AUX1,
        ID_CHANOUT_AUX2,
        ID_CHANOUT_AUX3,
        ID_CHANOUT_AUX4,
        ID_CHANOUT_AUX5,
        /* maps mixed values to channel outputs */
        ID_CHANOUT_MIXER_BASE = ID_CHANOUT_STR,

        /* Analog Input Channels */
        ID_WHEEL_STICK = 0x40,
        ID_THROTTLE_STICK,
        ID_KNOB,
        ID_ANALOG_BASE = ID_WHEEL_STICK,
        ID_ANALOG_LAST = ID_KNOB,

        /* Max analog channel ID value */
        ID_ANALOG_MAX = ID_ANALOG_LAST,

        /* Switch Input Channels */
        ID_SWITCH_E = 0x52,
        ID_SWITCH_H,
        ID_SWITCH_I,
        ID_SWITCH_LEFT,
        ID_SWITCH_RIGHT,
        ID_SWITCH_TRAINER,
        ID_SWITCH_ALWAYS_P1,
        ID_SWITCH_BASE = ID_SWITCH_E,
        ID_SWITCH_LAST = ID_SWITCH_ALWAYS_P1,
        /// <summary>
        /// Unlike the other INDEX members there is no +1 here: 0x58 - 0x52 = 6, while the block
        /// holds 7 switches.
        /// </summary>
        ID_SWITCH_INDEX = ID_SWITCH_LAST - ID_SWITCH_BASE, /* For object indexing */
        
        /* Trimmer Input Channels */
        ID_TRIM_A = 108,
        ID_TRIM_B,
        ID_TRIM_C,
        ID_TRIM_D,
        ID_TRIM_F,
        ID_TRIM_G,
        ID_TRIM_V_1,
        ID_TRIM_V_2,
        ID_TRIM_V_3,
        ID_TRIM_V_4,
        ID_TRIM_V_5,
        ID_TRIM_V_6,
        ID_TRIM_V_7,
        ID_TRIM_V_8,
        ID_TRIM_ROLLER,
        ID_TRIM_BASE = ID_TRIM_A,
        ID_TRIM_LAST = ID_TRIM_ROLLER,
        ID_TRIM_INDEX = ID_TRIM_LAST - ID_TRIM_BASE + 1, /* For object indexing */
        ID_TRIM_MAX = ID_TRIM_LAST,
        /// <summary>
        /// The EX block starts at 91 and ends at 105, just below ID_TRIM_A, so the two trim blocks
        /// never overlap.
        /// </summary>
        ID_TRIM_EX_BASE = 91,
        ID_TRIM_A_EX = ID_TRIM_EX_BASE,
        ID_TRIM_B_EX,
        ID_TRIM_C_EX,
        ID_TRIM_D_EX,
        ID_TRIM_F_EX,
        ID_TRIM_G_EX,
        ID_TRIM_V_1_EX,
        ID_TRIM_V_2_EX,
        ID_TRIM_V_3_EX,
        ID_TRIM_V_4_EX,
        ID_TRIM_V_5_EX,
        ID_TRIM_V_6_EX,
        ID_TRIM_V_7_EX,
        ID_TRIM_V_8_EX,
        ID_TRIM_ROLLER_EX,
        ID_TRIM_EX_LAST = ID_TRIM_ROLLER_EX,

        /* Rate Channels */
        ID_RATES_WHEEL = 0x80,
        ID_RATES_THROTTLE,
        ID_RATES_BASE = ID_RATES_WHEEL,
        ID_RATES_LAST = ID_RATES_THROTTLE,
        ID_RATES_INDEX = ID_RATES_LAST - ID_RATES_BASE + 1, /* For object indexing */

        /* Expo Channels */
        ID_EXPO_WHEEL = 0x82,
        ID_EXPO_THROTTLE,
        ID_EXPO_BASE = ID_EXPO_WHEEL,
        ID_EXPO_LAST = ID_EXPO_THROTTLE,
        ID_EXPO_INDEX = ID_EXPO_LAST - ID_EXPO_BASE + 1, /* For object indexing */

        /* Soft Switch Channels */
        ID_SOFTSW_KNOB_L = 0x84,
        ID_SOFTSW_KNOB_R,
        ID_SOFTSW_LEVER_L,
        ID_SOFTSW_LEVER_R,
        ID_SOFTSW_TRIMMER_L,
        ID_SOFTSW_TRIMMER_R,
        ID_SOFTSW_TRAINER,
        ID_SOFTSW_FMODE,
        ID_SOFTSW_GEAR,
        ID_SOFTSW_AUX2,
        ID_SOFTSW_FLAP,
        ID_SOFTSW_GOV,
        ID_SOFTSW_HOLD,
        ID_SOFTSW_BASE = ID_SOFTSW_KNOB_L,
        ID_SOFTSW_LAST = ID_SOFTSW_HOLD,
        ID_SOFTSW_INDEX = ID_SOFTSW_LAST - ID_SOFTSW_BASE + 1, /* For object indexing */

        /* Actual Drive Mode Channel */
        ID_ACTUAL_DRIVE_MODE = 0x91, /* Selected Drive Mode. See: E_DRIVE_MODES */

        /// <summary>
        /// Members ID_PMIX_1 through ID_PMIX_24 run from 0x92 to 0xA9.
        /// </summary>
        ID_PMIX_1 = 0x92,
        ID_PMIX_2,
        ID_PMIX_3,
        ID_PMIX_4,
        ID_PMIX_5,
        ID_PMIX_6,
        ID_PMIX_7,
        ID_PMIX_8,
        ID_PMIX_9,
        ID_PMIX_10,
        ID_PMIX_11,
        ID_PMIX_12,
        ID_PMIX_13,
        ID_PMIX_14,
        ID_PMIX_15,
        ID_PMIX_16,
        ID_PMIX_17,
        ID_PMIX_18,
        ID_PMIX_19,
        ID_PMIX_20,
        ID_PMIX_21,
        ID_PMIX_22,
        ID_PMIX_23,
        ID_PMIX_24,
        ID_PMIX_BASE = ID_PMIX_1,
        /// <summary>
        /// The range covers only the first 16 mixers, so ID_PMIX_INDEX = 16.
        /// </summary>
        ID_PMIX_LAST = ID_PMIX_16,
        ID_PMIX_INDEX = ID_PMIX_LAST - ID_PMIX_BASE + 1, /* For object indexing */

        /* Curve Mixer Channels */
        ID_CRVMIXER_STR = 0xAF,
        ID_CRVMIXER_THR,
        ID_CRVMIXER_BASE = ID_CRVMIXER_STR,
        ID_CRVMIXER_LAST = ID_CRVMIXER_THR,
        ID_CRVMIXER_INDEX = ID_CRVMIXER_LAST - ID_CRVMIXER_BASE + 1, /* For object indexing */

        /// <summary>
        /// The mixer IDs here are set by hand and not in listed order: MOA is 0xB2, AWS 0xB1, and
        /// the AVC block resumes at 0xB3.
        /// </summary>
        ID_MIX_MOA = 0xB2, /* Mix of alls */
        ID_MIX_AWS = 0xB1, /* 4 internal, Steering speed, Throttle speed, Steering rate, Steering expo */
        ID_MIX_AVC_STR = 0xB3, /* Air compensation for Wheel (aileron) */
        ID_MIX_AVC_THR,    /* Air compensation for Throttle (elevator) */
        ID_MIX_DUAL_BRK,   /* Dual Brake controlling Throttle and Steering */
        /// <summary>
        /// 0xB6 is skipped; the mixers after this run 0xB7 to 0xBA.
        /// </summary>
        ID_MIX_IDLE_UP = 0xB7, /* Sport Idle Up (Safe Mode) */
        ID_MIX_DUAL_ST,    /* Dual Steering controlling Steering and Steering speed */
        ID_MIX_DUAL_THR,   /* Dual Throttle controlling Throttle and Throttle speed */
        ID_MIX_ROSS,       /* Ross steering (front and rear with crab-steering) */

        /* mixes original AWS base channel values */
        ID_AWS_MIX_DM_1 = 0xBE,
        ID_AWS_MIX_DM_2,
        ID_AWS_MIX_DM_3,
        ID_AWS_MIX_DM_4,
        ID_AWS_MIX_DM_5,
        ID_AWS_MIX_BASE = ID_AWS_MIX_DM_1,
        ID_AWS_MIX_LAST = ID_AWS_MIX_DM_5,
        ID_AWS_MIX_INDEX = ID_AWS_MIX_LAST - ID_AWS_MIX_BASE + 1, /* For object indexing */

        /* Switch Virtual Channels */
        ID_SWITCH_V00 = 0xC8,
        ID_SWITCH_V01,
        ID_SWITCH_V02,
        ID_SWITCH_V03,
        ID_SWITCH_V04,
        ID_SWITCH_V05,
        ID_SWITCH_V06,
        ID_SWITCH_V07,
        ID_SWITCH_V08,
        ID_SWITCH_V09,
        ID_SWITCH_V10,
        ID_SWITCH_V11,
        ID_SWITCH_V12,
        ID_SWITCH_V13,
        ID_SWITCH_V14,
        ID_SWITCH_V15,
        ID_SWITCH_V_BASE = ID_SWITCH_V00,
        ID_SWITCH_V_LAST = ID_SWITCH_V15,
        /// <summary>
        /// 0xDF - 0xC8 + 1 = 16 virtual switches.
        /// </summary>
        ID_SWITCH_V_INDEX = ID_SWITCH_V_LAST - ID_SWITCH_V_BASE + 1,

        /* Roller Virtual Switch IDs */
        ID_SW_CLEAR = 0xE0,
        ID_SW_BACK,
        ID_SW_ROLLER,

        /* Sequencer Channels */
        ID_SEQUENCER_1 = 0xE8,
        ID_SEQUENCER_2,
        ID_SEQUENCER_3,
        ID_SEQUENCER_4,
        ID_SEQUENCER_5,
        ID_SEQUENCER_BASE = ID_SEQUENCER_1,
        ID_SEQUENCER_LAST = ID_SEQUENCER_5,

        /// <summary>
        /// This second sequencer block has no BASE or LAST alias.
        /// </summary>
        ID_SEQUENCER_1_B = 0xF0,
        ID_SEQUENCER_2_B,
        ID_SEQUENCER_3_B,
        ID_SEQUENCER_4_B,
        ID_SEQUENCER_5_B,

        ID_SW_COMBO = 0xFD, /* Configuration custom switch-combo state. */

        /// <summary>
        /// Highest valid ID; 0xFF is never assigned.
        /// </summary>
        ID_MAX = 0xFE,

        /* Names the device code uses; the values with no ID_ twin sit in unused slots. */
        None = ID_INHIBIT, TX_BATT_VOLTAGE = 0x43, RX_BATT_VOLTAGE = 0x44,
        ModelTrimmer1 = ID_TRIM_A, ModelTrimmer2 = ID_TRIM_B, ModelTrimmer3 = ID_TRIM_C, ModelTrimmer4 = ID_TRIM_D, ModelTrimmer5 = ID_TRIM_F, ModelTrimmer6 = ID_TRIM_G,
        TRIM_A = ID_TRIM_A, TRIM_B = ID_TRIM_B, TRIM_C = ID_TRIM_C, TRIM_D = ID_TRIM_D, TRIM_E = ID_SWITCH_E, TRIM_F = ID_TRIM_F, TRIM_G = ID_TRIM_G,
        TRIM_H = ID_SWITCH_H, TRIM_I = ID_SWITCH_I, TRIM_J = 0x7B, TRIM_K = 0x7C, TRIM_DR = 0x7D, ST_B0 = 0x7E,
        ModelDigSwitch1 = 0x59, ModelDigSwitch2 = 0x5A, ModelDigSwitchType1 = 0xF5, ModelDigSwitchType2 = 0xF6, ModelDigSwitchType3 = 0xF7, ModelName = 0xF8,
        ModelRoss = ID_SWITCH_ALWAYS_P1, ModelRudderSteering = ID_TRIM_BASE, ModelRocker = ID_TRIM_EX_BASE, ModelTertPosPri = ID_SERVO_BASE,
        ModelSteeringExpo = ID_EXPO_WHEEL, ModelThrottleExpo = ID_EXPO_THROTTLE, SteeringCurveType = ID_CRVMIXER_STR, ThrottleCurveType = ID_CRVMIXER_THR,
        PMixSourceTarget0 = ID_PMIX_BASE, PMixSourceTarget15 = ID_PMIX_LAST,
    }
}
