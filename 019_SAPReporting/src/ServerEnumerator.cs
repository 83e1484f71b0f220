/*
 * Lists the servers of a requested type on the network through the Windows network API and returns
 * their names as strings through foreach. The constructor calls NetServerEnum once and keeps the
 * unmanaged buffer of SERVER_INFO_101 records along with the count read. MoveNext steps through
 * that buffer by the record size and reads each name. The object is its own enumerator, so
 * GetEnumerator resets the shared index. Dispose or the finalizer passes the buffer to
 * NetApiBufferFree, and GetServerType is a separate static query for a single server.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace SAP.Reporting {
	/// <summary>
	/// Server Enumerator.
	/// This code lists all servers on current network.
	/// </summary>

	public class ServerEnumerator : IEnumerable, IEnumerator, IDisposable {
		// Pointer to block of SERVER_INFO_101 structures.
		private IntPtr serverInfoPtr = IntPtr.Zero;

		// Size of the SERVER_INFO_101 structure.
		protected static int SERVER_INFO_101_SIZE =
			Marshal.SizeOf(typeof(Win32API.SERVER_INFO_101));

		// Index of the current item.
		private int currentItem = 0;

		// The number of count.
		private uint itemCount = 0;

		// CurrentServerName
		private string currentServerName;

		#region IEnumerable Methods
		public IEnumerator GetEnumerator() {
			// The enumerator is this object, so each foreach starts it over from the first entry.
			Reset();
			return (IEnumerator)this;
		}
		#endregion

		#region IEnumerator Methods
		public object Current {
			get {
				return currentServerName;
			}
		}

		public bool MoveNext() {
			bool success = false;

			// Pre-incrementing from -1 makes the first call read record 0. With itemCount 3, the
			// calls read records 0, 1 and 2, and the fourth call returns false.
			if (++currentItem < itemCount) {
				// The record address is the base plus the record size times the index, computed as
				// a 64-bit value so the arithmetic does not overflow on 64-bit pointers.
				long itemPtr = serverInfoPtr.ToInt64() + (long)SERVER_INFO_101_SIZE * currentItem;
				Win32API.SERVER_INFO_101 serverInfo = (Win32API.SERVER_INFO_101)
					Marshal.PtrToStructure(new IntPtr(itemPtr), typeof(Win32API.SERVER_INFO_101));

				currentServerName = Marshal.PtrToStringAuto(serverInfo.lpszServerName);
				success = true;
			}
			return success;
		}

		public void Reset() {
			// The value -1 sits before the first record so the next MoveNext lands on index 0.
			currentItem = -1;
			currentServerName = null;
		}

		#endregion

		public static ServerType GetServerType(string serverName) {
			ServerType result = ServerType.None;
			IntPtr bufferPtr = IntPtr.Zero;
			try {
				UInt32 error = Win32API.NetServerGetInfo(serverName, 101, ref bufferPtr);
				if (error == 0) { // Success
					Win32API.SERVER_INFO_101 serverInfo = (Win32API.SERVER_INFO_101)
					Marshal.PtrToStructure(bufferPtr, typeof(Win32API.SERVER_INFO_101));
					// The dwType flags are cast directly to ServerType; the result stays None when
					// the call returns nonzero.
					result = (ServerType)serverInfo.dwType;
				}
				return result;
			} finally {
				// Freeing in finally releases the buffer even if marshalling throws.
				Win32API.NetApiBufferFree(bufferPtr);
				bufferPtr = IntPtr.Zero;
			}
		}

		public ServerEnumerator(ServerType serverType) :
			this(serverType, null) {
		}

		public ServerEnumerator(ServerType serverType, string domainName) {
			uint SERVER_INFO_LEVEL = 101;
			// uint.MaxValue lets the API allocate as much as it needs to return every entry in one
			// call.
			uint SERVER_PREFERRED_MAX_LEN = uint.MaxValue;
			uint read = 0;
			uint total = 0;
			Reset();

			serverInfoPtr = IntPtr.Zero;
			UInt32 error = Win32API.NetServerEnum(
				IntPtr.Zero, SERVER_INFO_LEVEL, ref serverInfoPtr, SERVER_PREFERRED_MAX_LEN,
				ref read, ref total, (uint)serverType, domainName, IntPtr.Zero);

			// Only the entries actually read are counted, and total is left unused.
			itemCount = read;
		}

		~ServerEnumerator() {
			Dispose(false);
		}

		#region IDisposable Members

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing) {
			// Zeroing the pointer after freeing makes a second Dispose, or a finalizer run
			// afterwards, do nothing.
			if (!serverInfoPtr.Equals(IntPtr.Zero)) {
				Win32API.NetApiBufferFree(serverInfoPtr);
				serverInfoPtr = IntPtr.Zero;
			}
		}

		#endregion

		private class Win32API {
			[DllImport("netapi32.dll")]
			internal static extern void NetApiBufferFree(
				IntPtr bufptr);

			[DllImport("netapi32.dll")]
			internal static extern UInt32 NetServerEnum(
				IntPtr ServerName,   // must be null
				UInt32 level,        // 101
				ref IntPtr siPtr,
				UInt32 prefmaxlen,   // MAX_PREFERRED_LENGTH = 0xFFFFFFFF
				ref UInt32 entriesread,
				ref UInt32 totalentries,
				UInt32 servertype,   // ServerType.ServerComputer
				[MarshalAs(UnmanagedType.LPWStr)] string domain,       // null for login domain
				IntPtr resumeHandle  // null to retrieve all resources
				);

			[DllImport("netapi32.dll")]
			internal static extern UInt32 NetServerGetInfo(
				[MarshalAs(UnmanagedType.LPWStr)] string ServerName,
				int level,
				ref IntPtr buffPtr);

			/// <summary>
			/// Sequential layout must match the native record so that SizeOf and PtrToStructure
			/// line up with the buffer.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
			internal struct SERVER_INFO_101 {
				public int dwPlatformID;
				public IntPtr lpszServerName;
				public int dwVersionMajor;
				public int dwVersionMinor;
				public int dwType;
				public IntPtr lpszComment;
			}
		}
	}

}
