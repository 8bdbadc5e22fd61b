/*
 * Declares a callback type that receives a native pointer as its payload.
 */
using System;

namespace PritaRen.Core.Services
{
    public delegate void FwdPgmCallback(IntPtr payload);
}
