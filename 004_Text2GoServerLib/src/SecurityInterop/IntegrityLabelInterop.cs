/*
 * Applies a security descriptor parsed from a fixed SDDL string, through SetSecurityInfo with
 * LABEL_SECURITY_INFORMATION, to either a named pipe opened by name or the pipe handle behind an
 * IpcServerChannel reached by reflection. Both entry points only obtain a handle and pass it, with
 * its object type, to ApplySecurityLabel. Win32 failures are written to the event log with the
 * last error code and reported by returning false.
 */
using System.IO;
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels.Ipc;


namespace SecurityInterop
{
	//This class sets security settings on named pipes that are created so that they can be controlled 
	//across user logins
	partial class IntegrityLabelInterop
	{
		#region PInvoke
		[DllImport("advapi32.dll", EntryPoint = "SetSecurityInfo", SetLastError = true)]
		private static extern uint SetSecurityInfo(IntPtr handle, SeObjectType objectType, SecurityInformation securityInfo, IntPtr psidOwner, IntPtr psidGroup, IntPtr pDacl, IntPtr pSacl);
		[DllImport("advapi32.dll", EntryPoint = "ConvertStringSecurityDescriptorToSecurityDescriptor", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string stringSecurityDescriptor, uint stringSDRevision, out IntPtr securityDescriptor, out uint securityDescriptorSize);
		[DllImport("advapi32.dll", EntryPoint = "GetSecurityDescriptorSacl", SetLastError = true)]
		private static extern bool GetSecurityDescriptorSacl(IntPtr pSecurityDescriptor, out bool lpbSaclPresent, out IntPtr pSacl, out bool lpbSaclDefaulted);
		[DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
		internal static extern IntPtr LocalFree(IntPtr hMem);
		[DllImport("Kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern SafeFileHandle CreateFile([MarshalAs(UnmanagedType.LPTStr)] string fileName, [MarshalAs(UnmanagedType.U4)] FileAccess2 fileAccess, [MarshalAs(UnmanagedType.U4)] FileShare2 fileShare, IntPtr securityAttributes, [MarshalAs(UnmanagedType.U4)] FileMode2 creationDisposition, [MarshalAs(UnmanagedType.U4)] FileOptions flags, IntPtr template);
		#endregion


		const uint SDDL_REVISION_1 = 1;
		const uint ERROR_SUCCESS = 0;

		#region Private Structures and Enums

		[StructLayout(LayoutKind.Sequential)]
		private struct AclLayout
		{
			[MarshalAs(UnmanagedType.U1)]
			public byte Revision;
			[MarshalAs(UnmanagedType.U1)]
			public byte Reserved;
			[MarshalAs(UnmanagedType.U2)]
			public short Size;
			public IntPtr Pointer1;
			public IntPtr Pointer2;
			public IntPtr Pointer3;
			public IntPtr Pointer4;
		}

		#endregion

		#region Methods
		/// <summary>
		/// This function gives specific security attributes on a named pipe
		/// </summary>
		/// <param name="name">name of the pipe</param>
		internal static bool SetFileIntegrityLabel(string name)
		{
			// Opens the client end of an already existing pipe for read and write; CreateFile
			// fails if no pipe of that name exists or no instance of it is free.
			SafeFileHandle pipeHandle =  CreateFile(
				@"\\.\pipe\" + name,
				FileAccess2.GenericRead | FileAccess2.GenericWrite,
				FileShare2.None,
				IntPtr.Zero,
				FileMode2.OpenExisting,
				FileOptions.None,
				IntPtr.Zero);

			if (pipeHandle.IsInvalid)
			{
				string errorMessage = string.Format(
					"CreateFile Error - GLE {0}",
						Marshal.GetLastWin32Error());
				Text2GoLib.EventLogUtilities.logError(
					Text2GoLib.EventLogSource.pausetohome,
					 errorMessage);
				return false;
			}

			// DangerousGetHandle returns the raw handle without adding a reference, so labelling
			// has to finish inside the using block, which closes the handle afterwards.
			using (pipeHandle)
				return ApplySecurityLabel(
					pipeHandle.DangerousGetHandle(), SeObjectType.SE_FILE_OBJECT);
		}

		/// <summary>
		/// This function give specific security attributes on the
		/// IpcChannel that is created with it for remoting access
		/// </summary>
		/// <param name="channel"></param>
		internal static bool SetIpcIntegrityLabel(IpcServerChannel channel)
		{
			// Walks private instance fields of the channel and then of its inner object to reach
			// the transport that exposes the pipe Handle; a missing field returns false instead of
			// throwing.
			object innerChannel = GetPrivateField(channel, "m_chnl");

			if (innerChannel == null)
				return false;

			object transport = GetPrivateField(innerChannel, "m_transport");

			if (transport == null)
				return false;

			IntPtr handle = (IntPtr)GetPublicProperty(transport, "Handle");

			if (handle == IntPtr.Zero)
				return false;

			// A handle from the channel's transport is labelled as a kernel object, while a pipe
			// opened with CreateFile is labelled as a file object.
			return ApplySecurityLabel(handle, SeObjectType.SE_KERNEL_OBJECT);
		}

		#region Helper function to private members/properties

		private static object GetPrivateField(object object_, string name_)
		{
			// GetType() searches the instance's runtime type, and private fields declared in base
			// classes are not returned, so a field not found there yields null.
			System.Reflection.FieldInfo field_ =
				object_.GetType().GetField(name_,
				System.Reflection.BindingFlags.NonPublic |
				System.Reflection.BindingFlags.Instance);

			if (field_ != null)
				return field_.GetValue(object_);

			return null;
		}

		private static object GetPublicProperty(object object_, string name_)
		{
			System.Reflection.PropertyInfo property_ =
				object_.GetType().GetProperty(name_,
				System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.Instance);
			if (property_ != null)
				return property_.GetValue(object_, null);
			return null;
		}

		#endregion

		private static bool ApplySecurityLabel(IntPtr pt_, SeObjectType type_)
		{
			bool retval = false;
			uint lastError = 0;

			//Define the SDDL for the security attributes
			string secDescr = @"D:(A;;GRGWGX;;;WD)";

			IntPtr pResult, pSacl;
			bool fSaclDefaulted, fSaclPresent;

			if (ConvertStringSecurityDescriptorToSecurityDescriptor(secDescr,
				SDDL_REVISION_1, out pResult, out lastError))
			{
				// The returned SACL pointer points into the pResult buffer rather than to a copy,
				// so it stays usable only until LocalFree below.
				if (GetSecurityDescriptorSacl(pResult, out fSaclPresent, out pSacl, out fSaclDefaulted))
				{
					// Only the label part is set; the owner, group and DACL arguments are passed
					// as IntPtr.Zero.
					if (SetSecurityInfo(
						pt_, type_, SecurityInformation.LABEL_SECURITY_INFORMATION,
						IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, pSacl) == ERROR_SUCCESS)
						retval = true;
					else
					{
						string errorMessage = string.Format(
					"SetSecurityInfo Error - GLE {0}",
						Marshal.GetLastWin32Error());
						Text2GoLib.EventLogUtilities.logError(
							Text2GoLib.EventLogSource.pausetohome,
							errorMessage);
					}
				}
				else
				{
					string errorMessage = string.Format(
				"GetSecurityDescriptorSacl Error - GLE {0}",
					Marshal.GetLastWin32Error());
					Text2GoLib.EventLogUtilities.logError(
						Text2GoLib.EventLogSource.pausetohome,
						errorMessage);
				}
				//Free up the memory
				LocalFree(pResult);
			}
			else
			{
				string errorMessage = string.Format(
			"ConvertStringSecurityDescriptorToSecurityDescriptor Error - GLE {0}",
				Marshal.GetLastWin32Error());
				Text2GoLib.EventLogUtilities.logError(
					Text2GoLib.EventLogSource.pausetohome,
					errorMessage);
			}
			return retval;
		}
		#endregion
	}
}
