/*
 * Settings for user-defined fields on a second kind of database, built on UserDefinedFields. The
 * constructor sets the module-to-table and module-to-view mappings. The overrides supply fixed
 * view names and fixed exclusion lists.
 */
using System;
using System.Data.OleDb;
using garlaVik.Meta;

namespace garlaVik.UDF
{	
	public class UserDefinedFieldsVALBETRO : UserDefinedFields
	{
		public UserDefinedFieldsVALBETRO(MetaUtils mutils, string companyServer, string companyDatabase) : base(mutils, companyServer, companyDatabase)
		{
			this.ModuleTableMap = new TableToModuleMappingB1();
			this.ModuleViewMap = new ModuleToViewMappingB1();
		}

		public UserDefinedFieldsVALBETRO(UserDefinedFieldsVALBETRO copy) : base(copy)
		{
		}

		/// <summary>
		/// Lists the six views that are allowed to have no dependencies. GetInvalidXLRViews leaves
		/// these out of its result.
		/// </summary>
		protected override string[] getXLRViewsWithoutDependencies()
		{
			string[] retVal = null;

			retVal = new string[6];
			retVal[0] = "ixvDocStatus";
			retVal[1] = "ixvFact";
			retVal[2] = "ixvPurchAPDocTypes";
			retVal[3] = "ixvSalesARDocTypes";
			retVal[4] = "ixvTransTypes";
			retVal[5] = "ixvAccLev";

			return retVal;
		}

		protected override string getFactViewName()
		{
			return "ixvFact";
		}

		protected override string[] getExcludedTablesFromModule(string ModuleName)
		{
			string nName = string.Empty;
			string[] retVal = null;

			// Compared in upper case, so "gl" and "GL" both exclude the same two tables. Unknown
			// modules return an empty array.
			nName = ModuleName.ToUpper();
			
			switch (nName)
			{
				case "GL":
					retVal = new string[2];
					retVal[0] = "OCRD";
					retVal[1] = "OACT";
					break;
				case "HR":
					retVal = new string[1];
					retVal[0] = "OHEM";
					break;
				default:
					retVal = new string[0];
					break;
			}
			return retVal;
		}

		protected override string[] getExcludedModules()
		{
			return new string[0];
		}


	}
}
