/*
 * Takes four bytes from the pointer, in order, as the octets of an IPv4 address, and keeps them as
 * the record's value, which ToString returns in dotted form.
 */
using System.Net;

namespace SAP.Reporting.SMTP
{
	public class ANameRecord : RecordBase 
	{
		#region member variables
		internal IPAddress _ipAddress;
		#endregion

		#region properties
		public IPAddress IPAddress
		{
			get { return _ipAddress; }
		}
		#endregion

		#region constructor and methods
		internal ANameRecord(Pointer pointer)
		{
			byte ip1 = pointer.ReadByte();
			byte ip2 = pointer.ReadByte();
			byte ip3 = pointer.ReadByte();
			byte ip4 = pointer.ReadByte();

			_ipAddress = IPAddress.Parse(string.Format (
				"{0}.{1}.{2}.{3}", ip1, ip2, ip3, ip4));
		}

		public override string ToString()
		{
			return _ipAddress.ToString();
		}		
		#endregion

	}
}
