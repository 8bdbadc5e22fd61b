namespace PritaRen.Core.Models
{
    /// <summary>
    /// This enum is to distinguish between different behaviors for the aux channel.
    /// </summary>
    public enum AuxBehavior
    {
        /// <summary>
        /// Numeric values may be stored, so keep the existing assignments.
        /// </summary>
        Normal = 0,
        SourceID = 1,
        SourceIDEx = 2,
        TrimID = 3,
        TrimIDEx = 4
    }
}
