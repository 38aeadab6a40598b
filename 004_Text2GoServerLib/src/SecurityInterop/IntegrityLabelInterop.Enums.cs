/*
 * The Win32 enums that IntegrityLabelInterop's P/Invoke declarations take, with the values the
 * Win32 API gives (SE_OBJECT_TYPE, SECURITY_INFORMATION, CreateFile's access, share and
 * disposition arguments).
 */
using System;

namespace SecurityInterop
{
	partial class IntegrityLabelInterop
	{
		private enum SeObjectType
		{
			SE_FILE_OBJECT = 1,
			SE_KERNEL_OBJECT = 6
		}

		[Flags]
		private enum SecurityInformation : uint
		{
			LABEL_SECURITY_INFORMATION = 0x00000010
		}

		[Flags]
		private enum FileAccess2 : uint
		{
			GenericRead = 0x80000000,
			GenericWrite = 0x40000000
		}

		[Flags]
		private enum FileShare2 : uint
		{
			None = 0
		}

		private enum FileMode2 : uint
		{
			OpenExisting = 3
		}
	}
}
