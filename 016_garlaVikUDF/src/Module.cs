/*
 * Classifies a module name into a ModuleTypes category. The constructor keeps the name as given
 * and calls getModuleType once, which upper-cases the name and matches it against the private
 * constants. Twelve names map to FACT, seventy-two map to DIMENSION, and any other name maps to
 * NOT_IMPLEMENTED. The public static strings repeat the same values so that other code, such as
 * ModuleToViewMapping, can compare upper-cased module names against them. Name and Type have
 * getters only, so a Module does not change after it is built.
 */
using System;

namespace garlaVik.UDF
{
	/// <summary>
	/// This class represents a module.
	/// </summary>
	public class Module
	{
		/// <summary>
		/// These const fields exist because C# switch case labels must be compile-time constants,
		/// so the public static fields further down cannot serve as labels. This first group of
		/// twelve values is the set that getModuleType classifies as FACT.
		/// </summary>
		private const string _FINANCIALS = "GL";
		private const string _BUDGET_SETUP = "BUD";
		private const string _SALES_OPPORTUNITIES = "CRM";
		private const string _SALES_AR = "SO";
		private const string _PURCHASING_AP = "PO";
		private const string _BUSINESS_PARTNER_ACTIVITY_FACT = "BUSPART";
		private const string _BANKING = "BANK";
		private const string _INVENTORY = "INV";
		private const string _PRODUCTION = "PROD";
		private const string _MRP = "MRP";
		private const string _SERVICE = "SERVICE";
		private const string _HUMAN_RESOURCES = "HR";

		/// <summary>
		/// Every constant from here to the end of the private block is a DIMENSION label in
		/// getModuleType. Each value is matched whole and exactly, so "CURRENCY" alone does not
		/// match the "CURRENCY_CODES" entry and falls through to NOT_IMPLEMENTED.
		/// </summary>
		private const string _BUDGET_SCENARIOS = "BUDGETS";
		private const string _CURRENCY = "CURRENCY_CODES";
		private const string _BUSINESS_PARTNERS = "BUSINESSPARTNERS";
		private const string _INDICATOR = "INDICATORS";
		private const string _TRANSACTION_NUMBER = "JOURNALS";
		private const string _FINANCIAL_PERIOD = "PERIODS";
		private const string _PROFIT_CENTERS = "PROFITCENTERS";
		private const string _PROJECT_CODE = "PROJECTS";
		private const string _SALES_EMPLOYEES = "SALESPERSONS";
		private const string _TRANSACTION_CODE = "TRANSCODES";
		private const string _ORIGINAL_JOURNAL = "TRANSTYPES";
		private const string _VENDORS = "VENDORS";
		private const string _WAREHOUSES = "WAREHOUSES";
		private const string _ORDERS = "ORDERS";
		private const string _COMPETITORS = "CRMCOMPETITOR";
		private const string _CRMINTCAT1 = "CRMINTCAT1";
		private const string _CRMINTCAT2 = "CRMINTCAT2";
		private const string _CRMINTCAT3 = "CRMINTCAT3";
		private const string _INTEREST_LEVEL = "CRMINTRATE";
		private const string _SALES_OPPORTUNITIES_ID = "CRMOPPORT";
		private const string _PARTNERS = "CRMPARTNER";
		private const string _DEFECT_CAUSE = "CRMREASON";
		private const string _INFORMATION_SOURCE = "CRMSOURCE";
		private const string _SALES_STAGE = "CRMSTAGE";
		private const string _COMPANY_ADMINISTRATION = "COMPANIES";
		private const string _BUYERS = "BUYERS";
		private const string _SALES_DOCUMENT_TYPE = "ARDOCTYPES";
		private const string _PURCHASING_DOCUMENT_TYPE = "APDOCTYPES";
		private const string _TERRRITORIES = "TERRITORY";
		private const string _LOCATION = "LOCATION";
		private const string _ITEMS = "ITEMS";
		private const string _PRICELIST = "PRICELIST";
		/// <summary>
		/// The numbered families (DIM1 to DIM5 here, SEG1 to SEG9 below) have one constant and one
		/// case label per number, so a DIM6 would need both a new constant and a new case before it
		/// counts as a dimension.
		/// </summary>
		private const string _B_CLUSTER_DIMENSION_1 = "DIM1";
		private const string _B_CLUSTER_DIMENSION_2 = "DIM2";
		private const string _B_CLUSTER_DIMENSION_3 = "DIM3";
		private const string _B_CLUSTER_DIMENSION_4 = "DIM4";
		private const string _B_CLUSTER_DIMENSION_5 = "DIM5";
		private const string _GL_ACCOUNTS = "ACCOUNTS";
		private const string _BUSINESS_PLACE = "BUSINESSPLACE";
		private const string _TAX_DEFINITION = "TAXDEFINITION";
		private const string _DOCUMENT_STATUS = "DOCSTATUS";
		private const string _DOCUMENT_TAX_DATA = "DOCTAXDATA";
		private const string _SALES_TAX_CODES = "SALESTAXCODES";
		private const string _SALES_TAXAUTH = "SALESTAXAUTH";
		private const string _SALES_TAXAUTH_TYPES = "SALESTAXAUTHTYPES";
		private const string _ADMINISTRATION = "ADMINISTRATION";
		private const string _ACTIVITIES = "ACTIVITIES";
		private const string _PRODUCT_TREE = "BOM";
		private const string _ACTIVITY_TYPE = "BPACTIVITYTYPE";
		private const string _CONTACT_PERSONS = "BPCONTACTPERSON";
		private const string _CONTACT_SUBJECT = "BPCONTACTSUBJECT";
		private const string _MEETINGS_LOCATION = "BPLOCATION";
		private const string _EMPLOYEES = "EMPLOYEE";
		private const string _SALES_FORECAST = "MRPFORECAST";
		private const string _SERVICE_CALL = "SERVICECALL";
		private const string _SERVICE_CALL_EQUIPMENT_CARD = "SERVICECALLEQUIPMENTCARD";
		private const string _SERVICE_CALL_PROBLEM = "SERVICECALLPROBLEM";
		private const string _SERVICE_CALL_STATUS = "SERVICECALLSTATUS";
		private const string _SERVICE_CALL_TYPE = "SERVICECALLTYPE";
		private const string _SERVICE_CONTRACT = "SERVICECONTRACT";
		private const string _SERVICE_CALL_SOLUTIONS = "SOLUTION";
		private const string _US_SEGMENT_1 = "SEG1";
		private const string _US_SEGMENT_2 = "SEG2";
		private const string _US_SEGMENT_3 = "SEG3";
		private const string _US_SEGMENT_4 = "SEG4";
		private const string _US_SEGMENT_5 = "SEG5";
		private const string _US_SEGMENT_6 = "SEG6";
		private const string _US_SEGMENT_7 = "SEG7";
		private const string _US_SEGMENT_8 = "SEG8";
		private const string _US_SEGMENT_9 = "SEG9";
		private const string _PAY_DIRECTIONS = "PAYDIRECTIONS";
		private const string _JOURNAL_VOUCHER_STATUS = "JOURNALVOUCHERSTATUS";
		
		/// <summary>
		/// Holds the name exactly as the caller passed it, casing included. The constructor
		/// overwrites the empty initial value before any getter can run.
		/// </summary>
		private string name = string.Empty;
		/// <summary>
		/// Set once by the constructor from getModuleType and never reassigned, so it can disagree
		/// with Name only if the constant tables are edited.
		/// </summary>
		private ModuleTypes type;



		/// <summary>
		/// Creates a module and determines its type from the module name.
		/// </summary>
		/// <param name="moduleName">The name of the module</param>
		public Module(string moduleName)
		{
			// The name is stored before classification. If moduleName is null, the ToUpper call
			// inside getModuleType throws a NullReferenceException and construction fails.
			name = moduleName;
			type = getModuleType(moduleName);
		}


		/// <summary>
		/// Returns the original casing, for example "gl" rather than "GL", so callers comparing
		/// against the constants need to upper-case it first, as getModuleType does.
		/// </summary>
		public string Name 
		{
			get{return name;} 
		}

		/// <summary>
		/// Returns one of FACT, DIMENSION or NOT_IMPLEMENTED. UNKNOWN cannot come back from a
		/// constructed Module.
		/// </summary>
		public ModuleTypes Type
		{
			get{return type;}
		}



		/// <summary>
		/// Maps a raw name to its category by upper-casing it and falling through grouped case
		/// labels. The method is pure, but it runs only once per instance, from the constructor.
		/// </summary>
		private ModuleTypes getModuleType(string moduleName)
		{
			// This starting value is only a placeholder. The switch has a default branch, so every
			// path overwrites it before the return.
			ModuleTypes moduleType = ModuleTypes.UNKNOWN;

			switch(moduleName.ToUpper())
			{
				// Fall-through labels. Any one of these twelve names, such as "HR" or "SERVICE",
				// lands on the single FACT assignment below.
				case(_FINANCIALS):
				case(_BUDGET_SETUP):
				case(_SALES_OPPORTUNITIES):
				case(_SALES_AR):
				case(_PURCHASING_AP):
				case(_BUSINESS_PARTNER_ACTIVITY_FACT):
				case(_BANKING):
				case(_INVENTORY):
				case(_PRODUCTION):
				case(_MRP):
				case(_SERVICE):
				case(_HUMAN_RESOURCES):
					moduleType = ModuleTypes.FACT;
					break;

				// Seventy-two labels share one DIMENSION assignment. Duplicate constant values
				// here would be a compile error, which keeps each name in exactly one group.
				case(_BUDGET_SCENARIOS):
				case(_CURRENCY):
				case(_BUSINESS_PARTNERS):
				case(_INDICATOR):
				case(_TRANSACTION_NUMBER):
				case(_FINANCIAL_PERIOD):
				case(_PROFIT_CENTERS):
				case(_PROJECT_CODE):
				case(_SALES_EMPLOYEES):
				case(_TRANSACTION_CODE):
				case(_ORIGINAL_JOURNAL):
				case(_VENDORS):
				case(_WAREHOUSES):
				case(_ORDERS):
				case(_COMPETITORS):
				case(_CRMINTCAT1):
				case(_CRMINTCAT2):
				case(_CRMINTCAT3):
				case(_INTEREST_LEVEL):
				case(_SALES_OPPORTUNITIES_ID):
				case(_PARTNERS):
				case(_DEFECT_CAUSE):
				case(_INFORMATION_SOURCE):
				case(_SALES_STAGE):
				case(_COMPANY_ADMINISTRATION):
				case(_BUYERS):
				case(_SALES_DOCUMENT_TYPE):
				case(_PURCHASING_DOCUMENT_TYPE):
				case(_TERRRITORIES):
				case(_LOCATION):
				case(_ITEMS):
				case(_PRICELIST):
				case(_B_CLUSTER_DIMENSION_1):
				case(_B_CLUSTER_DIMENSION_2):
				case(_B_CLUSTER_DIMENSION_3):
				case(_B_CLUSTER_DIMENSION_4):
				case(_B_CLUSTER_DIMENSION_5):
				case(_GL_ACCOUNTS):
				case(_BUSINESS_PLACE):
				case(_TAX_DEFINITION):
				case(_DOCUMENT_STATUS):
				case(_DOCUMENT_TAX_DATA):
				case(_SALES_TAX_CODES):
				case(_SALES_TAXAUTH):
				case(_SALES_TAXAUTH_TYPES):
				case(_ADMINISTRATION):
				case(_ACTIVITIES):
				case(_PRODUCT_TREE):
				case(_ACTIVITY_TYPE):
				case(_CONTACT_PERSONS):
				case(_CONTACT_SUBJECT):
				case(_MEETINGS_LOCATION):
				case(_EMPLOYEES):
				case(_SALES_FORECAST):
				case(_SERVICE_CALL):
				case(_SERVICE_CALL_EQUIPMENT_CARD):
				case(_SERVICE_CALL_PROBLEM):
				case(_SERVICE_CALL_STATUS):
				case(_SERVICE_CALL_TYPE):
				case(_SERVICE_CONTRACT):
				case(_SERVICE_CALL_SOLUTIONS):
				case(_US_SEGMENT_1):
				case(_US_SEGMENT_2):
				case(_US_SEGMENT_3):
				case(_US_SEGMENT_4):
				case(_US_SEGMENT_5):
				case(_US_SEGMENT_6):
				case(_US_SEGMENT_7):
				case(_US_SEGMENT_8):
				case(_US_SEGMENT_9):
				case(_PAY_DIRECTIONS):
				case(_JOURNAL_VOUCHER_STATUS):
					moduleType = ModuleTypes.DIMENSION;
					break;

				// Any name not listed above, including an empty string, is reported as
				// NOT_IMPLEMENTED rather than raising an error.
				default:
					moduleType = ModuleTypes.NOT_IMPLEMENTED;
					break;
			}

			return moduleType;
		}



		/// <summary>
		/// These public fields repeat the private constant values for use outside the class. They
		/// are static but not readonly or const, so code can reassign them. The switch reads only
		/// the private constants, though, so reassigning one of these does not change how a name is
		/// classified. Adding a module means updating both lists and the switch.
		/// </summary>
		public static string FINANCIALS				= "GL";
		public static string BUDGET_SETUP			= "BUD";
		public static string SALES_OPPORTUNITIES	= "CRM";
		public static string SALES_AR				= "SO";
		public static string PURCHASING_AP			= "PO";
		public static string BUSINESS_PARTNER_ACTIVITY_FACT			= "BUSPART";
		public static string BANKING				= "BANK";
		public static string INVENTORY				= "INV";
		public static string PRODUCTION				= "PROD";
		public static string MRP					= "MRP";
		public static string SERVICE				= "SERVICE";
		public static string HUMAN_RESOURCES		= "HR";

		/// <summary>
		/// Dimension names start here, in the same order as the private block. Each value must stay
		/// equal to its private twin or outside comparisons and classification will disagree.
		/// </summary>
		public static string BUDGET_SCENARIOS		= "BUDGETS";
		public static string CURRENCY				= "CURRENCY_CODES";
		public static string BUSINESS_PARTNERS		= "BUSINESSPARTNERS";
		public static string INDICATOR				= "INDICATORS";
		public static string TRANSACTION_NUMBER		= "JOURNALS";
		public static string FINANCIAL_PERIOD		= "PERIODS";
		public static string PROFIT_CENTERS			= "PROFITCENTERS";
		public static string PROJECT_CODE			= "PROJECTS";
		public static string SALES_EMPLOYEES		= "SALESPERSONS";
		public static string TRANSACTION_CODE		= "TRANSCODES";
		public static string ORIGINAL_JOURNAL		= "TRANSTYPES";
		public static string VENDORS				= "VENDORS";
		public static string WAREHOUSES				= "WAREHOUSES";
		public static string ORDERS					= "ORDERS";

		// Sales Opportunities related dimensions
		public static string COMPETITORS			= "CRMCOMPETITOR";
		public static string CRMINTCAT1				= "CRMINTCAT1";
		public static string CRMINTCAT2				= "CRMINTCAT2";
		public static string CRMINTCAT3				= "CRMINTCAT3";
		public static string INTEREST_LEVEL			= "CRMINTRATE";
		public static string SALES_OPPORTUNITIES_ID	= "CRMOPPORT";
		public static string PARTNERS				= "CRMPARTNER";
		public static string DEFECT_CAUSE			= "CRMREASON";
		public static string INFORMATION_SOURCE		= "CRMSOURCE";
		public static string SALES_STAGE			= "CRMSTAGE";
		public static string COMPANY_ADMINISTRATION	= "COMPANIES";
		public static string BUYERS					= "BUYERS";
		public static string SALES_DOCUMENT_TYPE	= "ARDOCTYPES";
		public static string PURCHASING_DOCUMENT_TYPE	= "APDOCTYPES";
		public static string TERRRITORIES			= "TERRITORY";
		public static string LOCATION				= "LOCATION";
		public static string ITEMS					= "ITEMS";
		public static string PRICELIST				= "PRICELIST";

		/// <summary>
		/// DIM1 to DIM5 mirror the private cluster-dimension constants one to one.
		/// </summary>
		public static string B_CLUSTER_DIMENSION_1	= "DIM1";
		public static string B_CLUSTER_DIMENSION_2	= "DIM2";
		public static string B_CLUSTER_DIMENSION_3	= "DIM3";
		public static string B_CLUSTER_DIMENSION_4	= "DIM4";
		public static string B_CLUSTER_DIMENSION_5	= "DIM5";
		public static string GL_ACCOUNTS			= "ACCOUNTS";
		public static string BUSINESS_PLACE			= "BUSINESSPLACE";
		public static string TAX_DEFINITION			= "TAXDEFINITION";
		public static string DOCUMENT_STATUS		= "DOCSTATUS";
		public static string DOCUMENT_TAX_DATA		= "DOCTAXDATA";
		public static string SALES_TAX_CODES		= "SALESTAXCODES";
		public static string SALES_TAXAUTH			= "SALESTAXAUTH";
		public static string SALES_TAXAUTH_TYPES	= "SALESTAXAUTHTYPES";

		/// <summary>
		/// This group runs through the service-call, segment and journal entries to the end of the
		/// class. Each entry pairs with a private constant of the same value that getModuleType
		/// treats as DIMENSION.
		/// </summary>
		public static string ADMINISTRATION			= "ADMINISTRATION";
		public static string ACTIVITIES				= "ACTIVITIES";
		public static string PRODUCT_TREE			= "BOM";
		public static string ACTIVITY_TYPE			= "BPACTIVITYTYPE";
		public static string CONTACT_PERSONS		= "BPCONTACTPERSON";
		public static string CONTACT_SUBJECT		= "BPCONTACTSUBJECT";
		public static string MEETINGS_LOCATION		= "BPLOCATION";
		public static string EMPLOYEES				= "EMPLOYEE";
		public static string SALES_FORECAST			= "MRPFORECAST";
		public static string SERVICE_CALL			= "SERVICECALL";
		public static string SERVICE_CALL_EQUIPMENT_CARD	= "SERVICECALLEQUIPMENTCARD";
		public static string SERVICE_CALL_PROBLEM	= "SERVICECALLPROBLEM";
		public static string SERVICE_CALL_STATUS	= "SERVICECALLSTATUS";
		public static string SERVICE_CALL_TYPE		= "SERVICECALLTYPE";
		public static string SERVICE_CONTRACT		= "SERVICECONTRACT";
		public static string SERVICE_CALL_SOLUTIONS	= "SOLUTION";
		/// <summary>
		/// The nine segment names are separate fields rather than a computed series, so "SEG10" is
		/// not recognised anywhere in this class.
		/// </summary>
		public static string US_SEGMENT_1			= "SEG1";
		public static string US_SEGMENT_2			= "SEG2";
		public static string US_SEGMENT_3			= "SEG3";
		public static string US_SEGMENT_4			= "SEG4";
		public static string US_SEGMENT_5			= "SEG5";
		public static string US_SEGMENT_6			= "SEG6";
		public static string US_SEGMENT_7			= "SEG7";
		public static string US_SEGMENT_8			= "SEG8";
		public static string US_SEGMENT_9			= "SEG9";
		public static string PAY_DIRECTIONS			= "PAYDIRECTIONS";
		public static string JOURNAL_VOUCHER_STATUS	= "JOURNALVOUCHERSTATUS";
	}
}
