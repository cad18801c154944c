/*
 * Looks up a generic credential by target name through CredReadW, copies the user name and
 * password out of the native block, then frees the block.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
	/// <summary>
	/// Reads the credentials that the Windows Credential Manager holds for a host.
	/// </summary>
	internal static class CredentialManager
	{
		/// <summary>
		/// The Win32 generic credential type. Credentials of other types stored under the same name
		/// are not found.
		/// </summary>
		private const uint CRED_TYPE_GENERIC = 1;

		// https://learn.microsoft.com/en-us/windows/win32/api/wincred/nf-wincred-credreadw
		[DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool CredRead(string target, uint type, uint flags, out IntPtr credential);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern void CredFree(IntPtr buffer);

		/// <summary>
		/// Must keep CREDENTIALW's field order, because PtrToStructure copies by layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct Credential
		{
			public uint Flags;
			public uint Type;
			public string TargetName;
			public string Comment;
			public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
			public uint CredentialBlobSize;
			public IntPtr CredentialBlob;
			public uint Persist;
			public uint AttributeCount;
			public IntPtr Attributes;
			public string TargetAlias;
			public string UserName;
		}

		/// <summary>
		/// The stored credentials for the host, or null where none are stored.
		/// </summary>
		[CanBeNull]
		public static NetworkCredential GetNetworkCredential([NotNull] string host)
		{
			// Any CredRead failure gives null, not only a missing entry.
			if (!CredRead(host, CRED_TYPE_GENERIC, 0, out var credentialPtr)) return null;

			try
			{
				var credential = (Credential)Marshal.PtrToStructure(credentialPtr, typeof(Credential));
				// The blob size is in bytes, and UTF-16 uses two bytes per character: a 16-byte
				// blob gives 8 characters.
				var password = credential.CredentialBlob == IntPtr.Zero ? "" : Marshal.PtrToStringUni(credential.CredentialBlob, (int)credential.CredentialBlobSize / 2);
				return new NetworkCredential(credential.UserName, password);
			}
			finally
			{
				// Placed in finally, so the buffer CredRead allocated is freed even when
				// marshalling throws.
				CredFree(credentialPtr);
			}
		}
	}
}
