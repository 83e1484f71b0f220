/*
 * Empty abstract base shared by record types such as ANameRecord.
 */
namespace SAP.Reporting.SMTP
{
	public abstract class RecordBase 
	{
		protected RecordBase()
		{
		}
	}
}
