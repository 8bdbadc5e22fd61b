/*
 * Holds a version, a 64-bit switch value and twelve 16-bit channels in sequential layout; Init
 * allocates Channels, which a default struct leaves null.
 */
using System;
using System.Runtime.InteropServices;
namespace PritaRen.UI.DX6RApp
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Size = 0x24)]
	public struct GlueData
	{
		public uint GlueVersion;
		public ulong GlueSwitchData;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public short[] Channels;
		public void Init()
		{
			Channels = new short[12];
		}
	}
}
