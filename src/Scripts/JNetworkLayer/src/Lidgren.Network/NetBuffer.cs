using System;
using System.Runtime.InteropServices;
#if WINDOWS_PHONE || NETFX_CORE
using Lidgren.Network.Xna;
#else
#endif

namespace Lidgren.Network
{
	[StructLayout(LayoutKind.Explicit)]
	public struct SingleUIntUnion
	{
		/// <summary>
		/// Signed floating-point value
		/// </summary>
		[FieldOffset(0)]public float SingleValue;
		/// <summary>
		/// Unsigned integer value
		/// </summary>
		[CLSCompliant(false)][FieldOffset(0)]public uint UIntValue;
	}
}
