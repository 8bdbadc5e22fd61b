using System;
using System.ComponentModel.DataAnnotations;

namespace PritaRen.Core.CPComms
{
    /// <summary>
    /// A fixed layout that can be turned into bytes and read back from them.
    /// </summary>
    public interface ICPStruct
    {
        /// <summary>
        /// Return the number of bytes consumed when plopped into a IFieldData.
        /// </summary>
        int NumBytes();

        /// <summary>
        /// Make a copy of the actual struct type.
        /// </summary>
        ICPStruct Copy();

        /// <summary>
        /// Write the struct into a sequential array of bytes as it will be found in a IFieldData.
        /// </summary>
        byte[] ToBytes();

        /// <summary>
        /// Read a sequential array of bytes and populate the struct.
        /// </summary>
        /// <param name="start">Index to start in the array of bytes.</param>
        int FromBytes(byte[] bytes, int start);
    }
}
