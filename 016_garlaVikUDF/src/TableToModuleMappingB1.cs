/*
 * Fills the two maps inherited from TableToModuleMapping with a fixed catalogue. ModuleToTableMap
 * pairs each module key with a string array of table names, and TableToModuleMap pairs each table
 * name with an array of Module objects built from name strings. The constructor does all the
 * filling once, after the base constructor has run, so both maps are populated as soon as an
 * instance exists. The two maps are written independently, and nothing here checks that one is the
 * inverse of the other. The private makeTableToModuleMap derives missing table entries from
 * ModuleToTableMap through getModulesForOneTable, then writes the whole table-to-module map out as
 * C# assignment statements.
 */
using System;
using System.Collections;
using System.IO;

namespace garlaVik.UDF
{
	/// <summary>
	/// Summary description for TableToModuleMappingB1.
	/// </summary>
	public class TableToModuleMappingB1 : TableToModuleMapping
	{
		/// <summary>
		/// Calls base() first so the inherited maps are available before any of the indexer
		/// assignments below run. Every entry goes in through the indexer, which means assigning
		/// the same key again would replace the earlier value rather than add to it. The first
		/// block fills the module-to-table direction from Module constants. The second block fills
		/// the table-to-module direction from string literals.
		/// </summary>
		public TableToModuleMappingB1() : base()
		{
			// Scratch reference reused by every table block below. Each block points it at a
			// freshly allocated array before filling it. This matters because TableToModuleMap
			// keeps the array reference itself. Refilling one shared array would therefore
			// silently rewrite every entry already stored with it.
			Module[] tempModules = null;

			// The constant's characters are copied into a new string instance, and that copy
			// serves as the key; its content equals the constant. Each value is a plain string
			// array of table names. The same table name may sit under several modules: JDT1 here
			// is also listed under BANKING, and OJDT again under TRANSACTION_NUMBER and
			// ORIGINAL_JOURNAL.
			ModuleToTableMap[new string(Module.FINANCIALS.ToCharArray())] = new String [] { "BTF1", "JDT1", "OBTF", "OJDT" };
			ModuleToTableMap[new string(Module.BUDGET_SETUP.ToCharArray())] = new String [] { "BGT1" };
			ModuleToTableMap[new string(Module.SALES_OPPORTUNITIES.ToCharArray())] = new String [] { "OOPR", "OPR1", "OPR2", "OPR3" };
			// The position of a name inside an array carries no meaning for the lookups in this
			// class, because getModulesForOneTable scans every element. NFN1 appears both here and
			// under PURCHASING_AP, and ORDR here and under ORDERS. As a result, both tables get
			// two-module entries in TableToModuleMap.
			ModuleToTableMap[new string(Module.SALES_AR.ToCharArray())] = new String [] {	"CSI1", "CSI12", "CSI4", "CSV1", "CSV12", "CSV4",	"DLN1", "DLN12", "DLN4", "INV1",	"INV12", "INV4", "NFN1",	"OCSI", "OCSV", "ODLN", "OINV", "OQUT", "ORDN", "ORDR",	"ORIN", "QUT1", "QUT12", "QUT4",	"RDN1",	"RDN12", "RDN4", "RDR1", "RDR12", "RDR4", "RIN1", "RIN12", "RIN4", "INV2", "INV3", "ODPI", "DPI1", "DPI4"}; 
			ModuleToTableMap[new string(Module.PURCHASING_AP.ToCharArray())] = new String [] {	"CPI1", "CPI12", "CPI4", "CPV1", "CPV12", "CPV4", "NFN1", "OCPI", "OCPV",	"OPCH",	"OPDN", "OPOR",	"ORPC", "ORPD",	"PCH1", "PCH12", "PCH4",	"PDN1", "PDN12", "PDN4",	"POR1", "POR12", "POR4", "RPC1", "RPC12", "RPC4",	"RPD1", "RPD12", "RPD4", "ODPO", "DPO1", "DPO4"}; 
			// OUSR is the most shared table in this block. It is listed under thirteen modules,
			// starting here and running through SERVICE_CALL_EQUIPMENT_CARD, and its array in the
			// second block has thirteen entries to match.
			ModuleToTableMap[new string(Module.BUSINESS_PARTNER_ACTIVITY_FACT.ToCharArray())] = new String [] { "OCLG", "OUSR"};
			// VPM4 in this list gets no entry in the second block, while VPM1 and VPM2 do.
			// TableToModuleMap therefore has no key for it until makeTableToModuleMap fills the
			// gap.
			ModuleToTableMap[new string(Module.BANKING.ToCharArray())] = new String [] {	"JDT1", "OBNK", "OCHH", "OCHO",	"ORCT",	"OSVR",	"OUSR",	"OVPM",	"RCT1", "RCT2",	"SVR1",	"VPM1",	"VPM2",	"VPM4"}; 
			ModuleToTableMap[new string(Module.INVENTORY.ToCharArray())] = new String [] {	"ITM1",	"OINM",	"OITW",	"OSRI",	"SRI1"};
			ModuleToTableMap[new string(Module.PRODUCTION.ToCharArray())] = new String [] {	"ITT1",	"OUSR",	"OWOR",	"WOR1"};
			ModuleToTableMap[new string(Module.MRP.ToCharArray())] = new String [] {	"FCT1", "ORCM",	"OUSR"};
			// Most of these tables are shared with smaller modules further down, such as
			// SERVICE_CALL, SERVICE_CONTRACT and the activity modules. That sharing is why entries
			// like OSCS and OCLT below list three modules each.
			ModuleToTableMap[new string(Module.SERVICE.ToCharArray())] = new String [] {	"OUSR",	"OSCO", "OSCS",	"OSCP",	"OSCT",	"OCTR",	"OCPR",	"OCLS", "OCLT", "OCLO", "OINS",	"OCLG",	"OSCL",	"OSLT",	"OSLP",	"SCL1", "SCL5"};
			ModuleToTableMap[new string(Module.HUMAN_RESOURCES.ToCharArray())] = new String [] {	"HEM1", "HEM2", "HEM3", "HEM4", "HEM5", "HEM6",	"OHEM",	"OHTY",	"OUDP",	"OUBR",	"OSLP",	"ODSC"};
			ModuleToTableMap[new string(Module.BUDGET_SCENARIOS.ToCharArray())] = new String [] {	"OBGS"};
			ModuleToTableMap[new string(Module.CURRENCY.ToCharArray())] = new String [] {"OCRN"};
			ModuleToTableMap[new string(Module.BUSINESS_PARTNERS.ToCharArray())] = new String [] {	"CRD7", "OCRD", "OCRG"};
			ModuleToTableMap[new string(Module.INDICATOR.ToCharArray())] = new String [] {	"OIDC"};
			ModuleToTableMap[new string(Module.TRANSACTION_NUMBER.ToCharArray())] = new String [] {"OJDT"};	
			ModuleToTableMap[new string(Module.FINANCIAL_PERIOD.ToCharArray())] = new String [] {	"OACP",	"OFPR"};
			ModuleToTableMap[new string(Module.PROFIT_CENTERS.ToCharArray())] = new String [] {"OOCR", "OPRC"};
			ModuleToTableMap[new string(Module.PROJECT_CODE.ToCharArray())] = new String [] {"OPRJ"};
			ModuleToTableMap[new string(Module.SALES_EMPLOYEES.ToCharArray())] = new String [] {"OSLP"};
			ModuleToTableMap[new string(Module.TRANSACTION_CODE.ToCharArray())] = new String [] {"OTRC"};
			ModuleToTableMap[new string(Module.WAREHOUSES.ToCharArray())] = new String [] {"OWHS"};
			ModuleToTableMap[new string(Module.ORDERS.ToCharArray())] = new String [] {"ORDR"};
			ModuleToTableMap[new string(Module.COMPETITORS.ToCharArray())] = new String [] {"OCMT"};
			// CRMINTCAT1, CRMINTCAT2 and CRMINTCAT3 all map to the single table OOIN. OOIN is also
			// listed under SALES_OPPORTUNITIES_ID. That makes four modules, and the OOIN array in
			// the second block has four entries.
			ModuleToTableMap[new string(Module.CRMINTCAT1.ToCharArray())] = new String [] {"OOIN"};
			ModuleToTableMap[new string(Module.CRMINTCAT2.ToCharArray())] = new String [] {"OOIN"};
			ModuleToTableMap[new string(Module.CRMINTCAT3.ToCharArray())] = new String [] {"OOIN"};
			ModuleToTableMap[new string(Module.INTEREST_LEVEL.ToCharArray())] = new String [] {"OOIR"};
			// Every table in this list also belongs to at least one other module here, most of
			// them to a single-table module such as DEFECT_CAUSE, INFORMATION_SOURCE or
			// SALES_STAGE. Each of them therefore gets two or more modules in the reverse map, for
			// example OOFR with two and OSLP with seven.
			ModuleToTableMap[new string(Module.SALES_OPPORTUNITIES_ID.ToCharArray())] = new String [] {"OOFR", "OOIN", "OOIR", "OOPR", "OOSR", "OOST", "OSLP"};
			ModuleToTableMap[new string(Module.PARTNERS.ToCharArray())] = new String [] {"OPRT"};
			ModuleToTableMap[new string(Module.DEFECT_CAUSE.ToCharArray())] = new String [] {"OOFR"};
			ModuleToTableMap[new string(Module.INFORMATION_SOURCE.ToCharArray())] = new String [] {"OOSR"};
			ModuleToTableMap[new string(Module.SALES_STAGE.ToCharArray())] = new String [] {"OOST"};
			ModuleToTableMap[new string(Module.BUYERS.ToCharArray())] = new String [] {"OSLP"};
			ModuleToTableMap[new string(Module.TERRRITORIES.ToCharArray())] = new String [] {"OTER"};
			ModuleToTableMap[new string(Module.LOCATION.ToCharArray())] = new String [] {"OLCT"};
			// OWHS is shared with WAREHOUSES and OITM with PRODUCT_TREE, so both tables get
			// two-module entries below. OITB and OMRC appear only here and get one each.
			ModuleToTableMap[new string(Module.ITEMS.ToCharArray())] = new String [] {"OITB", "OITM","OMRC","OWHS"};
			ModuleToTableMap[new string(Module.PRICELIST.ToCharArray())] = new String [] {"OPLN"};
			ModuleToTableMap[new string(Module.GL_ACCOUNTS.ToCharArray())] = new String [] {"OACG", "OACT", "OASC"};
			ModuleToTableMap[new string(Module.BUSINESS_PLACE.ToCharArray())] = new String [] {"OBPL"};
			ModuleToTableMap[new string(Module.TAX_DEFINITION.ToCharArray())] = new String [] {"OVTG"};
			ModuleToTableMap[new string(Module.DOCUMENT_TAX_DATA.ToCharArray())] = new String [] {"OEXD"};
			ModuleToTableMap[new string(Module.SALES_TAX_CODES.ToCharArray())] = new String [] {"OSTC"};
			ModuleToTableMap[new string(Module.SALES_TAXAUTH.ToCharArray())] = new String [] {"OSTA"};
			ModuleToTableMap[new string(Module.SALES_TAXAUTH_TYPES.ToCharArray())] = new String [] {"ONFT", "OSTT"};
			ModuleToTableMap[new string(Module.ADMINISTRATION.ToCharArray())] = new String [] {"ADM1", "OADM"};
			ModuleToTableMap[new string(Module.ACTIVITIES.ToCharArray())] = new String [] { "OCLG", "OCLO", "OCLS", "OCLT", "OCPR", "OSLP", "OUSR"}; 
			ModuleToTableMap[new string(Module.PRODUCT_TREE.ToCharArray())] = new String [] { "OITM", "OITT"};
			ModuleToTableMap[new string(Module.ACTIVITY_TYPE.ToCharArray())] = new String [] { "OCLT", "OUSR"}; 
			ModuleToTableMap[new string(Module.CONTACT_PERSONS.ToCharArray())] = new String [] { "OCPR", "OCRD", "OUSR"}; 
			ModuleToTableMap[new string(Module.CONTACT_SUBJECT.ToCharArray())] = new String [] { "OCLS", "OUSR"}; 
			ModuleToTableMap[new string(Module.MEETINGS_LOCATION.ToCharArray())] = new String [] { "OCLO", "OUSR"}; 
			ModuleToTableMap[new string(Module.EMPLOYEES.ToCharArray())] = new String [] { "ODSC", "OHEM", "OHTY", "OSLP", "OUBR", "OUDP"}; 
			ModuleToTableMap[new string(Module.SALES_FORECAST.ToCharArray())] = new String [] { "OFCT", "OUSR"};
			ModuleToTableMap[new string(Module.SERVICE_CALL.ToCharArray())] = new String [] { "OSCL", "OSCO", "OSCS", "OUSR"};
			ModuleToTableMap[new string(Module.SERVICE_CALL_EQUIPMENT_CARD.ToCharArray())] = new String [] { "OINS", "OUSR"}; 
			ModuleToTableMap[new string(Module.SERVICE_CALL_PROBLEM.ToCharArray())] = new String [] { "OSCP"}; 
			ModuleToTableMap[new string(Module.SERVICE_CALL_STATUS.ToCharArray())] = new String [] { "OSCS"}; 
			ModuleToTableMap[new string(Module.SERVICE_CALL_TYPE.ToCharArray())] = new String [] { "OSCT"}; 
			ModuleToTableMap[new string(Module.SERVICE_CONTRACT.ToCharArray())] = new String [] { "OCPR", "OCTR"}; 
			ModuleToTableMap[new string(Module.SERVICE_CALL_SOLUTIONS.ToCharArray())] = new String [] { "OSLT"}; 
			// The nine US_SEGMENT modules all map to OASC, which GL_ACCOUNTS above also lists.
			// That totals ten modules, matching the ten-element OASC array in the second block.
			ModuleToTableMap[new string(Module.US_SEGMENT_1.ToCharArray())] = new String [] { "OASC"}; 
			ModuleToTableMap[new string(Module.US_SEGMENT_2.ToCharArray())] = new String [] { "OASC"}; 
			ModuleToTableMap[new string(Module.US_SEGMENT_3.ToCharArray())] = new String [] { "OASC"}; 
			ModuleToTableMap[new string(Module.US_SEGMENT_4.ToCharArray())] = new String [] { "OASC"}; 
			ModuleToTableMap[new string(Module.US_SEGMENT_5.ToCharArray())] = new String [] { "OASC"}; 
			ModuleToTableMap[new string(Module.US_SEGMENT_6.ToCharArray())] = new String []{ "OASC"};   
			ModuleToTableMap[new string(Module.US_SEGMENT_7.ToCharArray())] = new String []{ "OASC"}; 
			ModuleToTableMap[new string(Module.US_SEGMENT_8.ToCharArray())] = new String [] { "OASC"}; 
			ModuleToTableMap[new string(Module.US_SEGMENT_9.ToCharArray())] = new String [] { "OASC"}; 
			// The five B_CLUSTER_DIMENSION modules share OMDR and nothing else. The OMDR array in
			// the second block accordingly holds five modules.
			ModuleToTableMap[new string(Module.B_CLUSTER_DIMENSION_1.ToCharArray())] = new String [] { "OMDR"}; 
			ModuleToTableMap[new string(Module.B_CLUSTER_DIMENSION_2.ToCharArray())] = new String [] { "OMDR"}; 
			ModuleToTableMap[new string(Module.B_CLUSTER_DIMENSION_3.ToCharArray())] = new String [] { "OMDR"}; 
			ModuleToTableMap[new string(Module.B_CLUSTER_DIMENSION_4.ToCharArray())] = new String [] { "OMDR"}; 
			ModuleToTableMap[new string(Module.B_CLUSTER_DIMENSION_5.ToCharArray())] = new String [] { "OMDR"}; 
			// OJDT is listed here for the third time, after FINANCIALS and TRANSACTION_NUMBER. The
			// OJDT array below holds three modules.
			ModuleToTableMap[new string(Module.ORIGINAL_JOURNAL.ToCharArray())] = new String [] { "OJDT"}; 

			// From here on, each block sets the Module array for one table key directly, using
			// name literals rather than reading ModuleToTableMap. Every block follows the same
			// three steps: allocate an array sized to the module count, fill each slot, and store
			// it under the table name. The array length must equal the number of slots filled. An
			// unfilled slot would stay null and be handed to callers as such.
			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("OCPV".ToCharArray())] = tempModules;


			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("CSV1".ToCharArray())] = tempModules;

			// OCPR is listed under four modules in the first block (SERVICE, CONTACT_PERSONS,
			// ACTIVITIES and SERVICE_CONTRACT), and four Modules are stored for it here.
			tempModules = new Module[4];
			tempModules[0] = new Module("SERVICECONTRACT");
			tempModules[1] = new Module("ACTIVITIES");
			tempModules[2] = new Module("BPCONTACTPERSON");
			tempModules[3] = new Module("SERVICE");
			TableToModuleMap[new string("OCPR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("CSI12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RDR1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("POR12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("CPI12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("OSVR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("RCT2".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("RCT1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("HR");
			TableToModuleMap[new string("HEM4".ToCharArray())] = tempModules;

			// OOFR is listed under SALES_OPPORTUNITIES_ID and DEFECT_CAUSE above, which accounts
			// for the two entries here.
			tempModules = new Module[2];
			tempModules[0] = new Module("CRMOPPORT");
			tempModules[1] = new Module("CRMREASON");
			TableToModuleMap[new string("OOFR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("DLN12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RDN4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PROD");
			TableToModuleMap[new string("OWOR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PROFITCENTERS");
			TableToModuleMap[new string("OOCR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("GL");
			TableToModuleMap[new string("OBTF".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("MRPFORECAST");
			TableToModuleMap[new string("OFCT".ToCharArray())] = tempModules;

			// OCRD appears under BUSINESS_PARTNERS and CONTACT_PERSONS in the first block, hence
			// two Modules.
			tempModules = new Module[2];
			tempModules[0] = new Module("BPCONTACTPERSON");
			tempModules[1] = new Module("BUSINESSPARTNERS");
			TableToModuleMap[new string("OCRD".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("ITEMS");
			TableToModuleMap[new string("OMRC".ToCharArray())] = tempModules;
			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("OCHO".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("OCSV".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("ORPD".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("ORPC".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("OCHH".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("SERVICECALLEQUIPMENTCARD");
			tempModules[1] = new Module("SERVICE");
			TableToModuleMap[new string("OINS".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RIN12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("CURRENCY_CODES");
			TableToModuleMap[new string("OCRN".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PRICELIST");
			TableToModuleMap[new string("OPLN".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("HR");
			TableToModuleMap[new string("HEM2".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("HR");
			TableToModuleMap[new string("HEM3".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RDN12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("HR");
			TableToModuleMap[new string("HEM1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("HR");
			TableToModuleMap[new string("HEM6".ToCharArray())] = tempModules;

			// OWHS belongs to both WAREHOUSES and ITEMS in the first block, so it maps to two
			// modules here.
			tempModules = new Module[2];
			tempModules[0] = new Module("WAREHOUSES");
			tempModules[1] = new Module("ITEMS");
			TableToModuleMap[new string("OWHS".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("HR");
			TableToModuleMap[new string("HEM5".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("EMPLOYEE");
			tempModules[1] = new Module("HR");
			TableToModuleMap[new string("OUDP".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("SERVICE");
			tempModules[1] = new Module("SERVICECALLTYPE");
			TableToModuleMap[new string("OSCT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("INV");
			TableToModuleMap[new string("SRI1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("ADMINISTRATION");
			TableToModuleMap[new string("OADM".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("RPC12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("PDN1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("RPD12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("PDN4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("TAXDEFINITION");
			TableToModuleMap[new string("OVTG".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("SERVICECONTRACT");
			tempModules[1] = new Module("SERVICE");
			TableToModuleMap[new string("OCTR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PROD");
			TableToModuleMap[new string("WOR1".ToCharArray())] = tempModules;

			// NFN1 is the one table shared by SALES_AR and PURCHASING_AP above, so it is the only
			// entry listing both PO and SO.
			tempModules = new Module[2];
			tempModules[0] = new Module("PO");
			tempModules[1] = new Module("SO");
			TableToModuleMap[new string("NFN1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PROJECTS");
			TableToModuleMap[new string("OPRJ".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RDN1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("INV1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("OCSI".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SALESTAXAUTHTYPES");
			TableToModuleMap[new string("ONFT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("GL");
			TableToModuleMap[new string("BTF1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("PCH12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("INV4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("INV2".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("INV3".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("SVR1".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("CRMOPPORT");
			tempModules[1] = new Module("CRMINTRATE");
			TableToModuleMap[new string("OOIR".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("SERVICECALL");
			tempModules[1] = new Module("SERVICE");
			TableToModuleMap[new string("OSCO".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("EMPLOYEE");
			tempModules[1] = new Module("HR");
			TableToModuleMap[new string("OHEM".ToCharArray())] = tempModules;

			// Ten modules, one per first-block module listing OASC. The slot order is as written
			// here and is not sorted. A caller iterating the array sees SEG1, ACCOUNTS, SEG3 and
			// so on in exactly this sequence.
			tempModules = new Module[10];
			tempModules[0] = new Module("SEG1");
			tempModules[1] = new Module("ACCOUNTS");
			tempModules[2] = new Module("SEG3");
			tempModules[3] = new Module("SEG6");
			tempModules[4] = new Module("SEG4");
			tempModules[5] = new Module("SEG2");
			tempModules[6] = new Module("SEG7");
			tempModules[7] = new Module("SEG5");
			tempModules[8] = new Module("SEG9");
			tempModules[9] = new Module("SEG8");
			TableToModuleMap[new string("OASC".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("LOCATION");
			TableToModuleMap[new string("OLCT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("CRMPARTNER");
			TableToModuleMap[new string("OPRT".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("EMPLOYEE");
			tempModules[1] = new Module("HR");
			TableToModuleMap[new string("OUBR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("ORIN".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("BOM");
			tempModules[1] = new Module("ITEMS");
			TableToModuleMap[new string("OITM".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("DOCTAXDATA");
			TableToModuleMap[new string("OEXD".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("VPM1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("ITEMS");
			TableToModuleMap[new string("OITB".ToCharArray())] = tempModules;

			// VPM1 and VPM2 have entries but VPM4 from the BANKING list does not. The same holds
			// for the ODPI, DPI and DPO tables in the sales and purchasing lists. A lookup for
			// those names finds no key here.
			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("VPM2".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("CSI4".ToCharArray())] = tempModules;

			// Five slots for the five dimension modules sharing OMDR. As with OASC, the order is
			// as written, with DIM4 first, and no sorting happens anywhere in this class.
			tempModules = new Module[5];
			tempModules[0] = new Module("DIM4");
			tempModules[1] = new Module("DIM2");
			tempModules[2] = new Module("DIM3");
			tempModules[3] = new Module("DIM1");
			tempModules[4] = new Module("DIM5");
			TableToModuleMap[new string("OMDR".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("ORDERS");
			tempModules[1] = new Module("SO");
			TableToModuleMap[new string("ORDR".ToCharArray())] = tempModules;

			// Four slots: one for opportunities and one for each of the three CRMINTCAT modules
			// that map only to OOIN.
			tempModules = new Module[4];
			tempModules[0] = new Module("CRMOPPORT");
			tempModules[1] = new Module("CRMINTCAT3");
			tempModules[2] = new Module("CRMINTCAT2");
			tempModules[3] = new Module("CRMINTCAT1");
			TableToModuleMap[new string("OOIN".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("RPC4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RIN1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PERIODS");
			TableToModuleMap[new string("OFPR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("INV12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BOM");
			TableToModuleMap[new string("OITT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("CRM");
			TableToModuleMap[new string("OPR2".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("CRM");
			TableToModuleMap[new string("OPR1".ToCharArray())] = tempModules;

			// The name is passed in mixed case, exactly as written. String comparisons in this
			// class are case-sensitive, so this is a different string from the ACCOUNTS stored in
			// the OASC array.
			tempModules = new Module[1];
			tempModules[0] = new Module("Accounts");
			TableToModuleMap[new string("OACT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("CSV4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PERIODS");
			TableToModuleMap[new string("OACP".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("CPV12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("INV");
			TableToModuleMap[new string("OINM".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("MRP");
			TableToModuleMap[new string("ORCM".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("OQUT".ToCharArray())] = tempModules;

			tempModules = new Module[3];
			tempModules[0] = new Module("ACTIVITIES");
			tempModules[1] = new Module("BPACTIVITYTYPE");
			tempModules[2] = new Module("SERVICE");
			TableToModuleMap[new string("OCLT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("Accounts");
			TableToModuleMap[new string("OACG".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("PDN12".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("CRMOPPORT");
			tempModules[1] = new Module("CRMSOURCE");
			TableToModuleMap[new string("OOSR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("CPI1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("ORCT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("CPI4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("PCH1".ToCharArray())] = tempModules;

			// Thirteen slots, matching the thirteen first-block modules that list OUSR. Changing
			// which modules list OUSR above does not update this array, because the two blocks are
			// independent.
			tempModules = new Module[13];
			tempModules[0] = new Module("BANK");
			tempModules[1] = new Module("BPCONTACTSUBJECT");
			tempModules[2] = new Module("BUSPART");
			tempModules[3] = new Module("MRP");
			tempModules[4] = new Module("PROD");
			tempModules[5] = new Module("BPLOCATION");
			tempModules[6] = new Module("ACTIVITIES");
			tempModules[7] = new Module("BPCONTACTPERSON");
			tempModules[8] = new Module("MRPFORECAST");
			tempModules[9] = new Module("SERVICECALLEQUIPMENTCARD");
			tempModules[10] = new Module("BPACTIVITYTYPE");
			tempModules[11] = new Module("SERVICECALL");
			tempModules[12] = new Module("SERVICE");
			TableToModuleMap[new string("OUSR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("QUT1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("PCH4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("INV");
			TableToModuleMap[new string("OSRI".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("CRMOPPORT");
			tempModules[1] = new Module("CRM");
			TableToModuleMap[new string("OOPR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("INDICATORS");
			TableToModuleMap[new string("OIDC".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("OBNK".ToCharArray())] = tempModules;

			tempModules = new Module[3];
			tempModules[0] = new Module("BPCONTACTSUBJECT");
			tempModules[1] = new Module("ACTIVITIES");
			tempModules[2] = new Module("SERVICE");
			TableToModuleMap[new string("OCLS".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RDR12".ToCharArray())] = tempModules;

			tempModules = new Module[3];
			tempModules[0] = new Module("SERVICECALLSTATUS");
			tempModules[1] = new Module("SERVICECALL");
			tempModules[2] = new Module("SERVICE");
			TableToModuleMap[new string("OSCS".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SERVICE");
			TableToModuleMap[new string("SCL1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BUSINESSPLACE");
			TableToModuleMap[new string("OBPL".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("ODLN".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("OPDN".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("QUT4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("OINV".ToCharArray())] = tempModules;

			tempModules = new Module[3];
			tempModules[0] = new Module("BPLOCATION");
			tempModules[1] = new Module("ACTIVITIES");
			tempModules[2] = new Module("SERVICE");
			TableToModuleMap[new string("OCLO".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RIN4".ToCharArray())] = tempModules;

			// Three slots, for the three first-block modules listing OJDT.
			tempModules = new Module[3];
			tempModules[0] = new Module("JOURNALS");
			tempModules[1] = new Module("TRANSTYPES");
			tempModules[2] = new Module("GL");
			TableToModuleMap[new string("OJDT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("CSV12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BUD");
			TableToModuleMap[new string("BGT1".ToCharArray())] = tempModules;

			tempModules = new Module[3];
			tempModules[0] = new Module("BUSPART");
			tempModules[1] = new Module("ACTIVITIES");
			tempModules[2] = new Module("SERVICE");
			TableToModuleMap[new string("OCLG".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("RPD4".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("SERVICECALL");
			tempModules[1] = new Module("SERVICE");
			TableToModuleMap[new string("OSCL".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("EMPLOYEE");
			tempModules[1] = new Module("HR");
			TableToModuleMap[new string("ODSC".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("DLN4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BUSINESSPARTNERS");
			TableToModuleMap[new string("CRD7".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("ORDN".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("OPCH".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("EMPLOYEE");
			tempModules[1] = new Module("HR");
			TableToModuleMap[new string("OHTY".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("DLN1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("CRMCOMPETITOR");
			TableToModuleMap[new string("OCMT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("OCPI".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("SERVICECALLPROBLEM");
			tempModules[1] = new Module("SERVICE");
			TableToModuleMap[new string("OSCP".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("POR4".ToCharArray())] = tempModules;

			// JDT1 is listed under FINANCIALS and BANKING in the first block, hence two Modules.
			tempModules = new Module[2];
			tempModules[0] = new Module("BANK");
			tempModules[1] = new Module("GL");
			TableToModuleMap[new string("JDT1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("POR1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BUDGETS");
			TableToModuleMap[new string("OBGS".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("CSI1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PROFITCENTERS");
			TableToModuleMap[new string("OPRC".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("QUT12".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SALESTAXAUTHTYPES");
			TableToModuleMap[new string("OSTT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("RPD1".ToCharArray())] = tempModules;

			// Seven slots, matching the seven first-block modules that list OSLP: SERVICE,
			// HUMAN_RESOURCES, SALES_OPPORTUNITIES_ID, SALES_EMPLOYEES, BUYERS, ACTIVITIES and
			// EMPLOYEES.
			tempModules = new Module[7];
			tempModules[0] = new Module("CRMOPPORT");
			tempModules[1] = new Module("EMPLOYEE");
			tempModules[2] = new Module("BUYERS");
			tempModules[3] = new Module("HR");
			tempModules[4] = new Module("ACTIVITIES");
			tempModules[5] = new Module("SERVICE");
			tempModules[6] = new Module("SALESPERSONS");
			TableToModuleMap[new string("OSLP".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PROD");
			TableToModuleMap[new string("ITT1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("INV");
			TableToModuleMap[new string("ITM1".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("RPC1".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("SOLUTION");
			tempModules[1] = new Module("SERVICE");
			TableToModuleMap[new string("OSLT".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SO");
			TableToModuleMap[new string("RDR4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SERVICE");
			TableToModuleMap[new string("SCL5".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SALESTAXCODES");
			TableToModuleMap[new string("OSTC".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("OPOR".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("SALESTAXAUTH");
			TableToModuleMap[new string("OSTA".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BUSINESSPARTNERS");
			TableToModuleMap[new string("OCRG".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("INV");
			TableToModuleMap[new string("OITW".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("TRANSCODES");
			TableToModuleMap[new string("OTRC".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("MRP");
			TableToModuleMap[new string("FCT1".ToCharArray())] = tempModules;

			tempModules = new Module[2];
			tempModules[0] = new Module("CRMOPPORT");
			tempModules[1] = new Module("CRMSTAGE");
			TableToModuleMap[new string("OOST".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("TERRITORY");
			TableToModuleMap[new string("OTER".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("CRM");
			TableToModuleMap[new string("OPR3".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("CPV4".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("BANK");
			TableToModuleMap[new string("OVPM".ToCharArray())] = tempModules;

			tempModules = new Module[1];
			tempModules[0] = new Module("ADMINISTRATION");
			TableToModuleMap[new string("ADM1".ToCharArray())] = tempModules;

			// Last block. Since every block is self-contained, the order of blocks has no effect
			// on lookups. A new table can be added anywhere as another allocate, fill and store
			// sequence.
			tempModules = new Module[1];
			tempModules[0] = new Module("PO");
			TableToModuleMap[new string("CPV1".ToCharArray())] = tempModules;
		}


		/// <summary>
		/// Completes TableToModuleMap by inverting ModuleToTableMap for every table name that has
		/// no entry yet, then writes the whole map to a fixed file path. The output is C#
		/// statements in the same shape as the blocks in the constructor. Entries already present,
		/// including every one the constructor set, are kept unchanged. For a table like OCPR, the
		/// constructor's array therefore stays as it is. It relies on ModuleToTableMap having been
		/// filled first, which the constructor guarantees.
		/// </summary>
		private void makeTableToModuleMap()
		{
			StreamWriter sw = null;
			// Slot position within the array currently being written. It is reset for each table.
			int index = 0;

			// Values yields one table-name array per module. A table listed under several modules
			// is met several times. The ContainsKey test ensures its inverse array is computed
			// only on the first meeting.
			foreach (string[] tablesForOneModule in ModuleToTableMap.Values)
			{
				foreach (string tableForOneModule in tablesForOneModule)
				{
					if (!TableToModuleMap.ContainsKey(tableForOneModule))
					{
						// Example: VPM4 has no constructor entry. getModulesForOneTable finds it
						// only under the BANKING key, so this stores a one-element array built
						// from that key string.
						TableToModuleMap[tableForOneModule] = getModulesForOneTable(tableForOneModule);
					}
				}
			}

			// This StreamWriter constructor creates the file, or overwrites it if it exists, and
			// throws if the folder in the path does not exist. Nothing has been written yet at
			// that point, but TableToModuleMap has already been extended by the loop above.
			sw = new StreamWriter("c:\\Temp\\TableToModuleMap.txt");

			// One block of output per key, in the order the map's Keys enumerate. That order need
			// not match the order of the constructor's blocks.
			foreach (string tableName in TableToModuleMap.Keys)
			{
				// GetLength(0) on a one-dimensional array is its element count. The cast requires
				// every value to be a Module array; any other value type throws
				// InvalidCastException here.
				sw.WriteLine("tempModules = new Module[" + ((Module[]) TableToModuleMap[tableName]).GetLength(0) + "];");
				// Reset so the slot numbers in each block start at zero, as the constructor's
				// blocks do.
				index = 0;
				foreach (Module eachModule in ((Module[]) TableToModuleMap[tableName]))
				{
					// Example: for OCRN, whose array holds one Module named CURRENCY_CODES, this
					// writes a single line assigning new Module with that name to slot 0.
					sw.WriteLine("tempModules[" + index + "] = new Module(\"" + eachModule.Name + "\");");
					index++;
				}
				// The key line repeats the new string(...ToCharArray()) form used in the
				// constructor, so the written blocks have the same shape as the ones above.
				sw.WriteLine("TableToModuleMap[new string(\"" + tableName + "\".ToCharArray())] = tempModules;");
				// The blank line separates one table's block from the next, as in the constructor.
				sw.WriteLine();
			}
			// Closing flushes any buffered text to disk and releases the file. Without it, the end
			// of the output could be missing.
			sw.Close();
		}

		/// <summary>
		/// Builds the inverse entry for one table by scanning every module key and every table name
		/// in that key's array. It collects the key each time the name matches. The result is a new
		/// array, empty rather than null when no module lists the table. There is no
		/// de-duplication: a module whose list held the same table twice would be collected twice.
		/// Example: NFN1 is found under the SALES_AR and PURCHASING_AP keys, giving two Modules in
		/// key enumeration order.
		/// </summary>
		private Module[] getModulesForOneTable(string tableName)
		{
			ArrayList moduleList = null;
			Module[] result = null;
			int index = 0;

			moduleList = new ArrayList();

			// The order of the resulting Modules follows the enumeration of ModuleToTableMap.Keys,
			// not the order of the assignments in the constructor. Each call walks the entire map,
			// so the cost grows with the total number of table names listed.
			foreach (string moduleName in ModuleToTableMap.Keys)
			{
				// Values are cast back to string arrays, as the constructor stores them. A value
				// of any other type would throw InvalidCastException.
				foreach (string tableForOneModule in ((string[]) ModuleToTableMap[moduleName]))
				{
					// String == compares content, case-sensitively, not reference. The copied key
					// strings from the constructor therefore still match literals with the same
					// characters.
					if (tableForOneModule == tableName)
					{
						// Collects the key string itself; conversion to Module objects waits until
						// the full count is known.
						moduleList.Add(moduleName);
					}
				}
			}

			// Sized exactly from the collected count, so the array has no empty slots. The size is
			// zero when nothing matched.
			result = new Module[moduleList.Count];
			index = 0;
			foreach (string moduleName in moduleList)
			{
				// A fresh Module is built from each key string. Modules are never shared between
				// the arrays of different tables.
				result[index] = new Module(moduleName);
				index++;
			}

			return result;
		}

	}
}
