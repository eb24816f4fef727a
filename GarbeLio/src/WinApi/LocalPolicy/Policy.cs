/*
 * Declares managed layouts of the Windows LSA object-attributes and Unicode-string structures for
 * LSA interop calls.
 */
using System;
using System.Runtime.InteropServices;

namespace GarbeLio.WinApi.LocalPolicy
{
	internal struct LSA_OBJECT_ATTRIBUTES
	{
		internal int Length;
		internal IntPtr RootDirectory;
		internal IntPtr ObjectName;
		internal Int32 Attributes;
		internal IntPtr SecurityDescriptor;
		internal IntPtr SecurityQualityOfService;
	}

	#region LSA_UNICODE_STRING

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct LSA_UNICODE_STRING
	{
		internal UInt16 Length;
		internal UInt16 MaximumLength;
		/// <summary>
		/// Per the Windows definition, Length and MaximumLength count bytes, not characters.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		internal string Buffer;
	}
	#endregion
}
