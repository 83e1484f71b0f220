/*
 * Names the three outcomes of a comparison as -1, 0 and 1.
 */
namespace SAP.Reporting
{
	public enum CompareResult { Less = -1, Equal = 0, Greater = 1} ;
}
