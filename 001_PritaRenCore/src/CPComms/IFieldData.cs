using System.Linq;

namespace PritaRen.Core.CPComms
{
    public interface IFieldData
    {
        byte GroupId { get; set; }
        byte GroupIndex { get; set; }
        byte SubGroupId { get; set; }
        byte SubGroupIndex { get; set; }

        /// <summary>
        /// Return the ISO defined 32-bit UID. Useful for calling from Unity code.
        /// </summary>
        uint FieldId { get; }

        /// <summary>
        /// Each implementation returns a copy of its own type.
        /// </summary>
        IFieldData Copy();
    }
}
