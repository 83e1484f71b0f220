using System.Runtime.InteropServices;

namespace garlaVik.UDF
{
	#region _UDF Interface description

	/// Local interface of garlaVik.UDF
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[GuidAttribute("041CF785-61F0-43fc-A1D7-E8D8B3288EB7")]
	public interface _UDF
	{
		#region server methods

		/// <summary>
		/// Initiates the component, preparing it for consumption.
		/// </summary>
		/// <param name="companyServer">Server of the company database</param>
		/// <param name="companyDatabase">Name of the company database</param>
		void InitiateComponent(string companyServer, string companyDatabase);

		/// <summary>
		/// Returns the company-specific UDF-settings
		/// </summary>
		/// <param name="refresh">Set to true if everything should be reloaded from the database</param>
		/// <returns>A string with the UDF-settings in XML-format</returns>
		string GetUDFInfoAsXML(bool refresh);

		/// <summary>
		/// Takes a string representing an array containing changes to the table and makes 
		/// the changes to the database
		/// </summary>
		/// <param name="strXMLChangedRows">Changes made to the udf-table, in XML-format</param>
		void UpdateUDFInfoFromXML(string strXMLChangedRows);

		/// <summary>
		/// Rebuilds the meta-data and the xlr-views in the company database
		/// </summary>
		void RebuildMetaDataAndViews();

		#endregion server methods
	}

	#endregion _UDF Interface description
}
