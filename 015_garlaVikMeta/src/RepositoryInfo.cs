using System;

namespace garlaVik.Meta
{

	/// <summary>
	/// Contains description of a stored repository contents and pack/zip information
	/// </summary>
	public struct RepositoryInfo
	{
		public string name;
		public string version;
		public string description;
		public RepositoryContents contents;
		public DateTime saved;
		
		public byte[] checksum;
		public int unpackedSize;
		public int packedSize;

		
		public RepositoryInfo(string n, string v, RepositoryContents cs)
		{
			name = n;
			version = v;
			contents = cs;
			unpackedSize = 0;
			packedSize = 0;
			// Starts as 20 zero bytes until a checksum is stored.
			checksum = new byte[20];
			// Defaults to local construction time.
			saved = DateTime.Now;
			description = "";
		}

	}
}
