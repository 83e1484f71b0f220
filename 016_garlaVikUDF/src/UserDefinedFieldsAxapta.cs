/*
 * Supplies the fixed settings that the UserDefinedFields base class asks this variant for: the
 * fact view name ixvTransAx, the single view IXVPERIODS exempted from the dependency check, no
 * excluded tables for any module, and a list of thirteen excluded modules.
 */
using System.Data.OleDb;
using garlaVik.Meta;
using SAP.Reporting;

namespace garlaVik.UDF
{
	public class UserDefinedFieldsAxapta : UserDefinedFields
	{
		public UserDefinedFieldsAxapta(MetaUtils mutils, string companyServer, string companyDatabase) : base(mutils, companyServer, companyDatabase) 
		{
		}

		public UserDefinedFieldsAxapta(UserDefinedFieldsAxapta copy) : base(copy)
		{
		}

		/// <summary>
		/// GetInvalidXLRViews in the Oracle subclass removes these names from its result, so a
		/// listed view is never reported as invalid.
		/// </summary>
		protected override string[] getXLRViewsWithoutDependencies()
		{
			string[] excludedViews = null;

			excludedViews = new string[] {"IXVPERIODS"};

			return excludedViews;
		}

		protected override string getFactViewName()
		{
			return "ixvTransAx";
		}

		protected override string[] getExcludedTablesFromModule(string ModuleName)
		{
			return new string[] {};
		}

		protected override string[] getExcludedModules()
		{
			string[] excludedModules = null;

			excludedModules = new string[] {"PMax",
											   "PMAXAREATYPE",
											   "PMAXGROUND",
											   "PMAXPARCEL",
											   "PMAXPORTEFOLJEANSV",
											   "PMAXSECTION",
											   "PMAXTEKNPORTEFOLJEANSVBYGG",
											   "PMAXZONE",
											   "PMAXCONTRACT",
											   "PMAXCOSTAREATYPE",
											   "PMAXBUILDING",
											   "PMAXCOMPLEX",
											   "PMAXCONTRACTLINE"};
			return excludedModules;
		}
	}
}
