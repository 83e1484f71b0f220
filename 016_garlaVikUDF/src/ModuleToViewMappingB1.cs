/*
 * Fills two inherited lookup tables when a ModuleToViewMappingB1 is constructed. The first maps a
 * module's key text to the names of the views that belong to it. The second maps a view name back
 * to the modules it belongs to. The constructor does all the work and reads neither table, so
 * other code uses the filled tables through the base class once construction returns. The forward
 * table is written first, one group per module, and the reverse table second, one entry per view;
 * shared views map back to several modules.
 */
namespace garlaVik.UDF
{

    /// <summary>
    /// Declares no fields or methods of its own; its only job is to load this fixed set of module
    /// and view names into ModuleToViewMap and ViewToModuleMap, which come from
    /// ModuleToViewMapping. In the forward table most modules own a single view, while the larger
    /// ones own many: SALES_AR lists 43 view names and PURCHASING_AP 38. Each forward entry gets
    /// its own new string[], so CRMINTCAT1, CRMINTCAT2 and CRMINTCAT3 hold three separate arrays
    /// with the same content, and changing one leaves the others untouched.
    /// </summary>
    public class ModuleToViewMappingB1 : ModuleToViewMapping
    {

        /// <summary>
        /// C# runs the base class's field initializers and parameterless constructor before this
        /// body, so both inherited tables must already exist by then; if either were still null,
        /// the first assignment would throw NullReferenceException. Every key is written as new
        /// string(x.ToCharArray()), which builds a fresh string with the same characters. String
        /// equality and hashing compare characters, so a later lookup with any equal text, such as
        /// a plain literal, still reaches the entry.
        /// </summary>
        public ModuleToViewMappingB1()
        {
            //Financials
            ModuleToViewMap[new string(Module.FINANCIALS.ToCharArray())] = new string[] { "IXVJDT1FACT", "IXVBTF1FACT", "IXVOJDTFACT", "IXVOBTFFACT" };

            //BudgetSetup
            ModuleToViewMap[new string(Module.BUDGET_SETUP.ToCharArray())] = new string[] { "IXVBUDFACT" };

            // Sales Opportunity
            ModuleToViewMap[new string(Module.SALES_OPPORTUNITIES.ToCharArray())] = new string[] { "IXVCRMOPPLINEFACT",
                "IXVCRMPARTNERFACT",
                "IXVCRMCOMPETFACT",
                "IXVCRMOPPHDRFACT"
            };


            /*
             It contains Sales module tables (Sales - AR)
             IXVF_ODPI: Sales A/R Invoice Down Payment
             IXVF_DPI1: Sales A/R Invoice Down Payment Delivery Note
             IXVF_DPI4: Sales A/R Invoice Down Payment Delivery Note Serial
             */
            ModuleToViewMap[new string(Module.SALES_AR.ToCharArray())] = new string[] {"IXVF_ORDR","IXVF_OINV",
                "IXVF_ORDN","IXVF_ORIN","IXVF_ODLN","IXVF_OQUT","IXVF_RDR1","IXVF_INV1","IXVF_RDN1","IXVF_RIN1","IXVF_DLN1","IXVF_QUT1","IXVF_RDR4",
                "IXVF_INV4","IXVF_RDN4","IXVF_RIN4","IXVF_DLN4","IXVF_QUT4","IXVF_OCSI","IXVF_OCSV","IXVF_CSI1","IXVF_CSI4","IXVF_CSV1","IXVF_CSV4",
                "IXVF_1","IXVF_2","IXVF_3","IXVF_4","IXVF_5","IXVF_6","IXVF_7","IXVF_8","IXVF_9","IXVF_10","IXVF_11","IXVF_12","IXVF_INV2","IXVF_INV3",
                "IXVF_INV4ALL","IXVF_RIN4ALL",
                "IXVF_ODPI","IXVF_DPI1","IXVF_DPI4"
            };

            /*
            It contains Purchasing AP module tables(Purchasing - A/P)
            IXVF_ODPO: Purchasing A/P Invoice Down Payment
            IXVF_DPO1: Purchasing A/P Invoice Down Payment GRPO
            IXVF_DPO4: Purchasing A/P Invoice Down Payment GRPO Serial
            */
            ModuleToViewMap[new string(Module.PURCHASING_AP.ToCharArray())] = new string[] {"IXVF_OPOR","IXVF_OPCH","IXVF_ORPD","IXVF_ORPC","IXVF_OPDN","IXVF_POR1",
                "IXVF_PCH1","IXVF_RPD1","IXVF_RPC1","IXVF_PDN1","IXVF_POR4","IXVF_PCH4","IXVF_RPD4","IXVF_RPC4","IXVF_PDN4","IXVF_OCPI","IXVF_OCPV",
                "IXVF_CPI1","IXVF_CPI4","IXVF_CPV1","IXVF_CPV4","IXVF_13","IXVF_14","IXVF_15","IXVF_16","IXVF_17","IXVF_18","IXVF_19","IXVF_20",
                "IXVF_21","IXVF_22","IXVF_23","IXVF_24","IXVF_PCH4ALL","IXVF_RPC4ALL",
                "IXVF_ODPO","IXVF_DPO1","IXVF_DPO4"
            };

            //Framework
            ModuleToViewMap[new string(Module.BUSINESS_PARTNER_ACTIVITY_FACT.ToCharArray())] = new string[] { "IXVBPACTFACT" };

            // Banking
            ModuleToViewMap[new string(Module.BANKING.ToCharArray())] = new string[] { "IXVOBNKFACT", "IXVOSVRFACT", "IXVOSVRLINEFACT", "IXVBANKOCHHFACT", "IXVBANKOCHOFACT", "IXVBANKORCTFACT", "IXVBANKOVPMFACT", "IXVBANKRCT2FACT", "IXVBANKVPM2FACT",
                                "IXVBANKCHH1FACT","IXVBANKCHO1FACT","IXVBANKVPM4FACT"};

            // Inventory
            ModuleToViewMap[new string(Module.INVENTORY.ToCharArray())] = new string[] { "IXVINVFACT", "IXVINVPRICEFACT", "IXVINVSTATUS", "IXVSERIALNOFACT" };

            // Production
            ModuleToViewMap[new string(Module.PRODUCTION.ToCharArray())] = new string[] { "IXVPRODORDERHDRFACT", "IXVPRODORDERLINEFACT", "IXVBOMFACT" };

            // MRP
            ModuleToViewMap[new string(Module.MRP.ToCharArray())] = new string[] { "IXVMRPFORECASTFACT", "IXVMRPRECOMMONDATIONFACT" };

            // Service
            ModuleToViewMap[new string(Module.SERVICE.ToCharArray())] = new string[] { "IXVSERVICECALLSOLUTIONFACT", "IXVSERVICECALLACTIVITYFACT" };

            // HumanResource
            ModuleToViewMap[new string(Module.HUMAN_RESOURCES.ToCharArray())] = new string[] { "IXVHRABSENCEFACT", "IXVHRDATAOWNERSHIPFACT", "IXVHREDUCATIONFACT",
                    "IXVHRPREVEMPFACT","IXVHRREVIEWFACT","IXVHREMPROLESFACT"};


            // Budget Scenarios
            ModuleToViewMap[new string(Module.BUDGET_SCENARIOS.ToCharArray())] = new string[] { "IXVBUDSCENARIOS" };

            // BusinessPartners
            ModuleToViewMap[new string(Module.BUSINESS_PARTNERS.ToCharArray())] = new string[] { "IXVBUSINESSPARTNERS" };

            // Indicator
            ModuleToViewMap[new string(Module.INDICATOR.ToCharArray())] = new string[] { "IXVINDICATORS" };

            // Transaction Number
            ModuleToViewMap[new string(Module.TRANSACTION_NUMBER.ToCharArray())] = new string[] { "IXVJOURNALS" };

            // Financial Period
            ModuleToViewMap[new string(Module.FINANCIAL_PERIOD.ToCharArray())] = new string[] { "IXVPERIODS" };

            // Profit Centers
            ModuleToViewMap[new string(Module.PROFIT_CENTERS.ToCharArray())] = new string[] { "IXVOPRC", "IXVOOCR" };

            // Project Code
            ModuleToViewMap[new string(Module.PROJECT_CODE.ToCharArray())] = new string[] { "IXVPROJECTS" };

            // Sales Employees
            ModuleToViewMap[new string(Module.SALES_EMPLOYEES.ToCharArray())] = new string[] { "IXVSALESPERSONS" };

            // Transaction Code
            ModuleToViewMap[new string(Module.TRANSACTION_CODE.ToCharArray())] = new string[] { "IXVTRANSCODES" };

            // Journal
            ModuleToViewMap[new string(Module.ORIGINAL_JOURNAL.ToCharArray())] = new string[] { "IXVTRANSTYPES" };

            // Vendors
            ModuleToViewMap[new string(Module.VENDORS.ToCharArray())] = new string[] { "IXVVENDORS" };

            // Warehouses
            ModuleToViewMap[new string(Module.WAREHOUSES.ToCharArray())] = new string[] { "IXVWAREHOUSES" };

            // Orders
            ModuleToViewMap[new string(Module.ORDERS.ToCharArray())] = new string[] { "IXVORDERS" };

            // Competitors
            ModuleToViewMap[new string(Module.COMPETITORS.ToCharArray())] = new string[] { "IXVCRMCOMPETITOR" };

            // CRMIntCat1
            ModuleToViewMap[new string(Module.CRMINTCAT1.ToCharArray())] = new string[] { "IXVCRMINTCAT" };

            // CRMIntCat2
            ModuleToViewMap[new string(Module.CRMINTCAT2.ToCharArray())] = new string[] { "IXVCRMINTCAT" };

            // CRMIntCat3
            ModuleToViewMap[new string(Module.CRMINTCAT3.ToCharArray())] = new string[] { "IXVCRMINTCAT" };

            // Interest Level
            ModuleToViewMap[new string(Module.INTEREST_LEVEL.ToCharArray())] = new string[] { "IXVCRMINTRATE" };

            // Sales Opportunities ID
            ModuleToViewMap[new string(Module.SALES_OPPORTUNITIES_ID.ToCharArray())] = new string[] { "IXVCRMOPPORTUNITY" };

            // Partners
            ModuleToViewMap[new string(Module.PARTNERS.ToCharArray())] = new string[] { "IXVCRMPARTNER" };

            // Defect Cause
            ModuleToViewMap[new string(Module.DEFECT_CAUSE.ToCharArray())] = new string[] { "IXVCRMREASON" };

            // Information Source
            ModuleToViewMap[new string(Module.INFORMATION_SOURCE.ToCharArray())] = new string[] { "IXVCRMSOURCE" };

            // Sales Stage
            ModuleToViewMap[new string(Module.SALES_STAGE.ToCharArray())] = new string[] { "IXVCRMSTAGE" };

            // Company Administration
            ModuleToViewMap[new string(Module.COMPANY_ADMINISTRATION.ToCharArray())] = new string[] { "IXVCOMPANIES" };

            //Buyers
            ModuleToViewMap[new string(Module.BUYERS.ToCharArray())] = new string[] { "IXVSALESPERSONS" };

            // Sales Document Type
            ModuleToViewMap[new string(Module.SALES_DOCUMENT_TYPE.ToCharArray())] = new string[] { "IXVSALESARDOCTYPES" };

            // Purchasing Document Type
            ModuleToViewMap[new string(Module.PURCHASING_DOCUMENT_TYPE.ToCharArray())] = new string[] { "IXVPURCHAPDOCTYPES" };

            // Territories
            ModuleToViewMap[new string(Module.TERRRITORIES.ToCharArray())] = new string[] { "IXVCRMTERRITORY" };

            // Location
            ModuleToViewMap[new string(Module.LOCATION.ToCharArray())] = new string[] { "IXVLOCATION" };

            // Items
            ModuleToViewMap[new string(Module.ITEMS.ToCharArray())] = new string[] { "IXVITEMS" };

            // Pricelist
            ModuleToViewMap[new string(Module.PRICELIST.ToCharArray())] = new string[] { "IXVPRICELIST" };

            // Dimensions
            ModuleToViewMap[new string(Module.B_CLUSTER_DIMENSION_1.ToCharArray())] = new string[] { "IXVDIM1" };

            // Dimensions
            ModuleToViewMap[new string(Module.B_CLUSTER_DIMENSION_2.ToCharArray())] = new string[] { "IXVDIM2" };

            // Dimensions
            ModuleToViewMap[new string(Module.B_CLUSTER_DIMENSION_3.ToCharArray())] = new string[] { "IXVDIM3" };

            // Dimensions
            ModuleToViewMap[new string(Module.B_CLUSTER_DIMENSION_4.ToCharArray())] = new string[] { "IXVDIM4" };

            // Dimensions
            ModuleToViewMap[new string(Module.B_CLUSTER_DIMENSION_5.ToCharArray())] = new string[] { "IXVDIM5" };

            // Accounts
            ModuleToViewMap[new string(Module.GL_ACCOUNTS.ToCharArray())] = new string[] { "IXVACCOUNTS" };

            // BusinessPlace
            ModuleToViewMap[new string(Module.BUSINESS_PLACE.ToCharArray())] = new string[] { "IXVBUSINESSPLACE" };

            // Tax Definition
            ModuleToViewMap[new string(Module.TAX_DEFINITION.ToCharArray())] = new string[] { "IXVTAXDEFINITION" };

            // Document Status
            ModuleToViewMap[new string(Module.DOCUMENT_STATUS.ToCharArray())] = new string[] { "IXVDOCSTATUS" };

            // Document Tax Data
            ModuleToViewMap[new string(Module.DOCUMENT_TAX_DATA.ToCharArray())] = new string[] { "IXVDOCTAXDATA" };

            // Sales Tax Codes
            ModuleToViewMap[new string(Module.SALES_TAX_CODES.ToCharArray())] = new string[] { "IXVSALESTAXCODES" };

            // Sales Tax Auth
            ModuleToViewMap[new string(Module.SALES_TAXAUTH.ToCharArray())] = new string[] { "IXVSALESTAXAUTH" };

            // Sales Tax Auth Types
            ModuleToViewMap[new string(Module.SALES_TAXAUTH_TYPES.ToCharArray())] = new string[] { "IXVSALESTAXAUTHTYPES" };

            // Administration
            ModuleToViewMap[new string(Module.ADMINISTRATION.ToCharArray())] = new string[] { "IXVOADM" };

            // BusinessPartner - Activities
            ModuleToViewMap[new string(Module.ACTIVITIES.ToCharArray())] = new string[] { "IXVACTIVITIES" };

            // BusinessPartner - Product Tree
            ModuleToViewMap[new string(Module.PRODUCT_TREE.ToCharArray())] = new string[] { "IXVBOM" };

            // BusinessPartner - Activity Type
            ModuleToViewMap[new string(Module.ACTIVITY_TYPE.ToCharArray())] = new string[] { "IXVBPACTIVITYTYPE" };

            // BusinessPartner - Contact Person
            ModuleToViewMap[new string(Module.CONTACT_PERSONS.ToCharArray())] = new string[] { "IXVBPCONTACTPERSON" };

            // BusinessPartner - Contact Subject
            ModuleToViewMap[new string(Module.CONTACT_SUBJECT.ToCharArray())] = new string[] { "IXVBPCONTACTSUBJECT" };

            // BusinessPartner - Meetings Location
            ModuleToViewMap[new string(Module.MEETINGS_LOCATION.ToCharArray())] = new string[] { "IXVBPLOCATION" };

            // HumanResource - Employees
            ModuleToViewMap[new string(Module.EMPLOYEES.ToCharArray())] = new string[] { "IXVEMPLOYEE" };

            // MRP - Sales Forecast
            ModuleToViewMap[new string(Module.SALES_FORECAST.ToCharArray())] = new string[] { "IXVMRPFORECAST" };

            // Service - Service Call
            ModuleToViewMap[new string(Module.SERVICE_CALL.ToCharArray())] = new string[] { "IXVSERVICECALL" };

            //Service - Service Call Equipment Card
            ModuleToViewMap[new string(Module.SERVICE_CALL_EQUIPMENT_CARD.ToCharArray())] = new string[] { "IXVSERVICECALLEQUIPMENTCARD" };

            // Service - Service Call Problem
            ModuleToViewMap[new string(Module.SERVICE_CALL_PROBLEM.ToCharArray())] = new string[] { "IXVSERVICECALLPROBLEM" };

            // Service - Service Call Status
            ModuleToViewMap[new string(Module.SERVICE_CALL_STATUS.ToCharArray())] = new string[] { "IXVSERVICECALLSTATUS" };

            // Service - Service Call Type
            ModuleToViewMap[new string(Module.SERVICE_CALL_TYPE.ToCharArray())] = new string[] { "IXVSERVICECALLTYPE" };

            // Service - Service Contract
            ModuleToViewMap[new string(Module.SERVICE_CONTRACT.ToCharArray())] = new string[] { "IXVSERVICECONTRACT" };

            // Service - Service Call Solutions
            ModuleToViewMap[new string(Module.SERVICE_CALL_SOLUTIONS.ToCharArray())] = new string[] { "IXVSOLUTION" };

            // US_SEGMENT_1
            ModuleToViewMap[new string(Module.US_SEGMENT_1.ToCharArray())] = new string[] { "IXVSEG1" };

            // US_SEGMENT_2
            ModuleToViewMap[new string(Module.US_SEGMENT_2.ToCharArray())] = new string[] { "IXVSEG2" };

            // US_SEGMENT_3
            ModuleToViewMap[new string(Module.US_SEGMENT_3.ToCharArray())] = new string[] { "IXVSEG3" };

            // US_SEGMENT_4
            ModuleToViewMap[new string(Module.US_SEGMENT_4.ToCharArray())] = new string[] { "IXVSEG4" };

            // US_SEGMENT_5
            ModuleToViewMap[new string(Module.US_SEGMENT_5.ToCharArray())] = new string[] { "IXVSEG5" };

            // US_SEGMENT_6
            ModuleToViewMap[new string(Module.US_SEGMENT_6.ToCharArray())] = new string[] { "IXVSEG6" };

            // US_SEGMENT_7
            ModuleToViewMap[new string(Module.US_SEGMENT_7.ToCharArray())] = new string[] { "IXVSEG7" };

            // US_SEGMENT_8
            ModuleToViewMap[new string(Module.US_SEGMENT_8.ToCharArray())] = new string[] { "IXVSEG8" };

            // US_SEGMENT_9
            ModuleToViewMap[new string(Module.US_SEGMENT_9.ToCharArray())] = new string[] { "IXVSEG9" };

            // PayDirections
            ModuleToViewMap[new string(Module.PAY_DIRECTIONS.ToCharArray())] = new string[] { "IXVPAYDIRECTION" };

            // Journal Voucher Status
            ModuleToViewMap[new string(Module.JOURNAL_VOUCHER_STATUS.ToCharArray())] = new string[] { "IXVJOURNALVOUCHERSTATUS" };

            // The reverse table starts here. Each key is one view name, and each value is a new
            // array of Module objects built from short code text such as "PO" or "SO", not from
            // the Module constants used in the forward table. The entries follow no grouping by
            // module, so search for a view's name to find its line. IXVF_ORPD is listed under
            // PURCHASING_AP above, so it gets "PO".
            ViewToModuleMap[new string("IXVF_ORPD".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVF_PCH4 and IXVF_PCH4ALL are separate keys, and the first is a prefix of the
            // second. String keys match on the whole text, so a lookup for IXVF_PCH4 never returns
            // the ALL entry; each needs its own line.
            ViewToModuleMap[new string("IXVF_PCH4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_PCH4ALL".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVF_ORIN is listed under SALES_AR above, so it maps to "SO". Sales and purchasing
            // views are interleaved throughout this list, so the forward table, not neighbouring
            // lines, shows which code a view should carry.
            ViewToModuleMap[new string("IXVF_ORIN".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVF_RPC4 and IXVF_RPC4ALL follow the same pairing as the PCH4 views: both are
            // purchasing views and both map to "PO", each through its own key.
            ViewToModuleMap[new string("IXVF_RPC4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_RPC4ALL".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // The numbered views split by range. IXVF_1 to IXVF_12 are listed under SALES_AR and
            // get "SO"; IXVF_13 to IXVF_24 are listed under PURCHASING_AP and get "PO". So IXVF_9
            // and IXVF_12 resolve to "SO", while IXVF_13 resolves to "PO".
            ViewToModuleMap[new string("IXVF_9".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_RPC1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVSERVICECALLPROBLEM gets a code named after its own view rather than "SERVICE".
            // Only the two SERVICE fact views, IXVSERVICECALLSOLUTIONFACT and
            // IXVSERVICECALLACTIVITYFACT, map to "SERVICE". The single-view service modules, such
            // as call, problem, status, type, contract and equipment card, each carry their own
            // code.
            ViewToModuleMap[new string("IXVSERVICECALLPROBLEM".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICECALLPROBLEM") };
            // All twelve views listed under BANKING above map back to the same "BANK" code, and
            // they are spread across this list; IXVOSVRLINEFACT and IXVBANKRCT2FACT are two of
            // them. Neither table is derived from the other, so adding a banking view to the
            // forward list also needs a matching "BANK" line here.
            ViewToModuleMap[new string("IXVOSVRLINEFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            ViewToModuleMap[new string("IXVBANKRCT2FACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            // The three PRODUCTION views, IXVPRODORDERHDRFACT, IXVPRODORDERLINEFACT and
            // IXVBOMFACT, all map back to "PROD".
            ViewToModuleMap[new string("IXVPRODORDERLINEFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PROD") };
            // Many single-view reference modules map to their view name minus the IXV prefix:
            // IXVTAXDEFINITION gives "TAXDEFINITION" and IXVPROJECTS gives "PROJECTS". Nothing
            // enforces this. Several entries break the pattern, such as IXVBUDSCENARIOS giving
            // "BUDGETS", IXVOADM giving "ADMINISTRATION" and IXVCRMTERRITORY giving "TERRITORY".
            ViewToModuleMap[new string("IXVTAXDEFINITION".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("TAXDEFINITION") };
            ViewToModuleMap[new string("IXVF_15".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVPROJECTS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PROJECTS") };
            ViewToModuleMap[new string("IXVF_OPOR".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_16".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVF_11 and IXVF_10 sit in the 1 to 12 range, so both are sales views mapped to
            // "SO", even though they appear next to purchasing lines here.
            ViewToModuleMap[new string("IXVF_11".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_10".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVF_13 is the first of the purchasing-numbered views, so it gets "PO", not the "SO"
            // of IXVF_12 just below it.
            ViewToModuleMap[new string("IXVF_13".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_12".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // The five dimension views come from B_CLUSTER_DIMENSION_1 to B_CLUSTER_DIMENSION_5
            // above and map back to "DIM1" to "DIM5". The digit in the view name matches the digit
            // in the code, so IXVDIM4 gives "DIM4".
            ViewToModuleMap[new string("IXVDIM4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("DIM4") };
            // The four SALES_OPPORTUNITIES fact views map back to one shared "CRM" code. By
            // contrast, each single CRM reference view, such as IXVCRMREASON, IXVCRMSTAGE or
            // IXVCRMSOURCE, gets a code of its own.
            ViewToModuleMap[new string("IXVCRMOPPHDRFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRM") };
            ViewToModuleMap[new string("IXVF_19".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_18".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVCRMREASON is the one view of DEFECT_CAUSE above, but it maps back to "CRMREASON";
            // the reverse code follows the view name, not the module constant's name.
            ViewToModuleMap[new string("IXVCRMREASON".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMREASON") };
            // IXVF_OPDN is a purchasing header view. Its line views IXVF_PDN1 and IXVF_PDN4 are
            // separate keys, each with its own "PO" line further down.
            ViewToModuleMap[new string("IXVF_OPDN".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVSERVICECALLEQUIPMENTCARD".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICECALLEQUIPMENTCARD") };
            // IXVPERIODS, the one view of FINANCIAL_PERIOD, maps to "PERIODS".
            ViewToModuleMap[new string("IXVPERIODS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PERIODS") };
            // The six HUMAN_RESOURCES views all map to "HR". IXVEMPLOYEE, owned by the separate
            // EMPLOYEES module, maps to "EMPLOYEE" instead.
            ViewToModuleMap[new string("IXVHRABSENCEFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("HR") };
            ViewToModuleMap[new string("IXVOBNKFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            // IXVITEMS belongs to ITEMS, not INVENTORY, so it gets "ITEMS" rather than the "INV"
            // code of the inventory fact views.
            ViewToModuleMap[new string("IXVITEMS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("ITEMS") };
            ViewToModuleMap[new string("IXVF_OINV".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVBOM, the one view of PRODUCT_TREE, maps to "BOM". IXVBOMFACT, listed under
            // PRODUCTION, maps to "PROD" further down. The two names differ only by the FACT
            // suffix, so swapping them changes which module a view resolves to.
            ViewToModuleMap[new string("IXVBOM".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BOM") };
            ViewToModuleMap[new string("IXVINDICATORS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("INDICATORS") };
            ViewToModuleMap[new string("IXVTRANSCODES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("TRANSCODES") };
            // The four FINANCIALS views, IXVJDT1FACT, IXVBTF1FACT, IXVOJDTFACT and IXVOBTFFACT,
            // all map back to "GL".
            ViewToModuleMap[new string("IXVBTF1FACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("GL") };
            // IXVF_CSI4 and IXVF_CSI1, along with the OCSI, OCSV, CSV1 and CSV4 views, are part of
            // the SALES_AR list, so they take "SO". Their purchasing counterparts, the CPI and CPV
            // views, take "PO".
            ViewToModuleMap[new string("IXVF_CSI4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_CSI1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVF_OCPI is the purchasing counterpart of IXVF_OCSI, so it maps to "PO".
            ViewToModuleMap[new string("IXVF_OCPI".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVEMPLOYEE".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("EMPLOYEE") };
            // IXVBUDFACT, from BUDGET_SETUP, maps to "BUD". IXVBUDSCENARIOS, from
            // BUDGET_SCENARIOS, maps to "BUDGETS". The two budget modules therefore use different
            // codes.
            ViewToModuleMap[new string("IXVBUDFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BUD") };
            ViewToModuleMap[new string("IXVDOCTAXDATA".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("DOCTAXDATA") };
            ViewToModuleMap[new string("IXVF_PCH1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_CSV1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVCRMINTCAT is the one view shared by CRMINTCAT1, CRMINTCAT2 and CRMINTCAT3 above,
            // so its reverse entry lists three modules. They are in the order 3, 1, 2, not numeric
            // order, so any caller that takes element zero gets the CRMINTCAT3 module. Removing
            // one of the three here would leave that module unreachable from this view.
            ViewToModuleMap[new string("IXVCRMINTCAT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMINTCAT3"), new Module("CRMINTCAT1"), new Module("CRMINTCAT2") };
            // IXVSERVICECALL, the one view of SERVICE_CALL, maps to "SERVICECALL", separate from
            // the "SERVICE" code of the service fact views.
            ViewToModuleMap[new string("IXVSERVICECALL".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICECALL") };
            ViewToModuleMap[new string("IXVBPACTIVITYTYPE".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BPACTIVITYTYPE") };
            // IXVPURCHAPDOCTYPES maps to "APDOCTYPES" and IXVSALESARDOCTYPES maps to "ARDOCTYPES".
            // The codes differ by one letter, so keep each paired with its purchasing or sales
            // view.
            ViewToModuleMap[new string("IXVPURCHAPDOCTYPES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("APDOCTYPES") };
            // IXVCRMSTAGE, from SALES_STAGE, maps to "CRMSTAGE".
            ViewToModuleMap[new string("IXVCRMSTAGE".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMSTAGE") };
            ViewToModuleMap[new string("IXVHREMPROLESFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("HR") };
            ViewToModuleMap[new string("IXVLOCATION".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("LOCATION") };
            // IXVMRPRECOMMONDATIONFACT must be spelled letter for letter the same in both tables,
            // because lookups compare the exact text. Renaming it in only one place would leave
            // the forward and reverse tables out of step.
            ViewToModuleMap[new string("IXVMRPRECOMMONDATIONFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("MRP") };
            ViewToModuleMap[new string("IXVOSVRFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            // US_SEGMENT_1 to US_SEGMENT_9 each own one view, IXVSEG1 to IXVSEG9, and each maps
            // back to "SEG" plus the same digit. They appear here out of order: IXVSEG9 comes
            // first and IXVSEG4 much later.
            ViewToModuleMap[new string("IXVSEG9".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG9") };
            ViewToModuleMap[new string("IXVF_INV4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVF_ODLN and its line views IXVF_DLN1 and IXVF_DLN4 are all SALES_AR views, and
            // each maps to "SO" through its own key.
            ViewToModuleMap[new string("IXVF_ODLN".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_RDN4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_INV1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_INV2".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_INV3".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVF_INV2, IXVF_INV3 and IXVF_INV4ALL are extra invoice views listed under SALES_AR
            // next to IXVF_INV1 and IXVF_INV4. Like them, they map to "SO".
            ViewToModuleMap[new string("IXVF_INV4ALL".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVDIM3".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("DIM3") };
            ViewToModuleMap[new string("IXVDIM2".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("DIM2") };
            ViewToModuleMap[new string("IXVF_OCPV".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVSERVICECALLSOLUTIONFACT and IXVSERVICECALLACTIVITYFACT are the two SERVICE module
            // views and share the "SERVICE" code. IXVSOLUTION, from SERVICE_CALL_SOLUTIONS, maps
            // to "SOLUTION" instead.
            ViewToModuleMap[new string("IXVSERVICECALLSOLUTIONFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICE") };
            ViewToModuleMap[new string("IXVF_CSV4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVSALESTAXAUTHTYPES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SALESTAXAUTHTYPES") };
            // IXVJOURNALVOUCHERSTATUS, from JOURNAL_VOUCHER_STATUS, maps to
            // "JOURNALVOUCHERSTATUS", following the view name without its prefix.
            ViewToModuleMap[new string("IXVJOURNALVOUCHERSTATUS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("JOURNALVOUCHERSTATUS") };
            ViewToModuleMap[new string("IXVSEG8".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG8") };
            ViewToModuleMap[new string("IXVF_DLN1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVSOLUTION".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SOLUTION") };
            ViewToModuleMap[new string("IXVF_DLN4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVSEG5".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG5") };
            ViewToModuleMap[new string("IXVSEG6".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG6") };
            ViewToModuleMap[new string("IXVSEG7".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG7") };
            // IXVBUDSCENARIOS maps to the plural "BUDGETS", not to "BUDSCENARIOS".
            ViewToModuleMap[new string("IXVBUDSCENARIOS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BUDGETS") };
            ViewToModuleMap[new string("IXVSEG1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG1") };
            ViewToModuleMap[new string("IXVSEG2".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG2") };
            ViewToModuleMap[new string("IXVSEG3".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG3") };
            // The four INVENTORY views, IXVINVFACT, IXVINVPRICEFACT, IXVINVSTATUS and
            // IXVSERIALNOFACT, map back to "INV". They are scattered through the list, so check
            // all four when changing that module.
            ViewToModuleMap[new string("IXVSERIALNOFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("INV") };
            // IXVCRMOPPORTUNITY, from SALES_OPPORTUNITIES_ID, maps to the shortened "CRMOPPORT".
            // This is a different code from the "CRM" shared by the SALES_OPPORTUNITIES fact
            // views.
            ViewToModuleMap[new string("IXVCRMOPPORTUNITY".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMOPPORT") };
            ViewToModuleMap[new string("IXVF_RDN1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVBPLOCATION".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BPLOCATION") };
            ViewToModuleMap[new string("IXVORDERS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("ORDERS") };
            ViewToModuleMap[new string("IXVBPCONTACTSUBJECT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BPCONTACTSUBJECT") };
            ViewToModuleMap[new string("IXVBOMFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PROD") };
            // Each line allocates a new Module array and a new Module instance, even when the code
            // text repeats. IXVF_2 and IXVF_1 therefore hold separate "SO" objects, and whether
            // two such objects compare equal depends on how Module defines equality.
            ViewToModuleMap[new string("IXVF_2".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVHRREVIEWFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("HR") };
            ViewToModuleMap[new string("IXVBANKORCTFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            ViewToModuleMap[new string("IXVCRMCOMPETFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRM") };
            ViewToModuleMap[new string("IXVJDT1FACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("GL") };
            ViewToModuleMap[new string("IXVF_8".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVTRANSTYPES is owned by ORIGINAL_JOURNAL and maps to "TRANSTYPES". IXVJOURNALS,
            // owned by TRANSACTION_NUMBER, maps to "JOURNALS" elsewhere. The reverse codes follow
            // the view names, not the module names.
            ViewToModuleMap[new string("IXVTRANSTYPES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("TRANSTYPES") };
            ViewToModuleMap[new string("IXVWAREHOUSES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("WAREHOUSES") };
            ViewToModuleMap[new string("IXVINVSTATUS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("INV") };
            ViewToModuleMap[new string("IXVDIM5".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("DIM5") };
            // IXVCRMINTRATE, from INTEREST_LEVEL, maps to "CRMINTRATE".
            ViewToModuleMap[new string("IXVCRMINTRATE".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMINTRATE") };
            ViewToModuleMap[new string("IXVBANKVPM2FACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            ViewToModuleMap[new string("IXVDIM1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("DIM1") };
            ViewToModuleMap[new string("IXVSALESARDOCTYPES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("ARDOCTYPES") };
            ViewToModuleMap[new string("IXVCRMOPPLINEFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRM") };
            ViewToModuleMap[new string("IXVPRODORDERHDRFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PROD") };
            ViewToModuleMap[new string("IXVCRMPARTNERFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRM") };
            // IXVCRMSOURCE, from INFORMATION_SOURCE, maps to "CRMSOURCE".
            ViewToModuleMap[new string("IXVCRMSOURCE".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMSOURCE") };
            ViewToModuleMap[new string("IXVBANKOCHOFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            ViewToModuleMap[new string("IXVBPCONTACTPERSON".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BPCONTACTPERSON") };
            ViewToModuleMap[new string("IXVF_RIN1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_OQUT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVBUSINESSPARTNERS, from BUSINESS_PARTNERS, maps to "BUSINESSPARTNERS".
            // IXVBPACTFACT, from BUSINESS_PARTNER_ACTIVITY_FACT, maps to the shorter "BUSPART"
            // further down, so the two business partner modules carry unrelated codes.
            ViewToModuleMap[new string("IXVBUSINESSPARTNERS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BUSINESSPARTNERS") };
            ViewToModuleMap[new string("IXVBANKOVPMFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            ViewToModuleMap[new string("IXVVENDORS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("VENDORS") };
            ViewToModuleMap[new string("IXVF_RIN4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_RIN4ALL".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVSALESTAXAUTH and IXVSALESTAXAUTHTYPES are separate keys with separate codes,
            // "SALESTAXAUTH" and "SALESTAXAUTHTYPES". One name is a prefix of the other, but
            // whole-text matching keeps them apart.
            ViewToModuleMap[new string("IXVSALESTAXAUTH".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SALESTAXAUTH") };
            ViewToModuleMap[new string("IXVF_RDR1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVOJDTFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("GL") };
            ViewToModuleMap[new string("IXVF_RDR4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_OPCH".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVSERVICECALLACTIVITYFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICE") };
            // IXVSALESPERSONS is listed under both SALES_EMPLOYEES and BUYERS above, so its
            // reverse entry carries two modules: "BUYERS" first, then "SALESPERSONS". A view
            // shared by several modules needs every one of them in its array, or the reverse
            // lookup loses the ones left out.
            ViewToModuleMap[new string("IXVSALESPERSONS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BUYERS"), new Module("SALESPERSONS") };
            // IXVACTIVITIES, from ACTIVITIES, maps to "ACTIVITIES". IXVBPACTIVITYTYPE, from
            // ACTIVITY_TYPE, has its own "BPACTIVITYTYPE" code, and the BPACTFACT view has
            // "BUSPART".
            ViewToModuleMap[new string("IXVACTIVITIES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("ACTIVITIES") };
            // IXVCRMTERRITORY, the one view of TERRRITORIES above, maps to "TERRITORY" without the
            // CRM prefix of the view name.
            ViewToModuleMap[new string("IXVCRMTERRITORY".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("TERRITORY") };
            ViewToModuleMap[new string("IXVF_ORDR".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVDOCSTATUS, from DOCUMENT_STATUS, maps to "DOCSTATUS". IXVDOCTAXDATA, from
            // DOCUMENT_TAX_DATA, maps to "DOCTAXDATA".
            ViewToModuleMap[new string("IXVDOCSTATUS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("DOCSTATUS") };
            ViewToModuleMap[new string("IXVJOURNALS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("JOURNALS") };
            ViewToModuleMap[new string("IXVF_ORDN".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVHRPREVEMPFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("HR") };
            // IXVCOMPANIES, from COMPANY_ADMINISTRATION, maps to "COMPANIES". IXVOADM, from the
            // separate ADMINISTRATION module, maps to "ADMINISTRATION", so the two administration
            // modules stay distinct here.
            ViewToModuleMap[new string("IXVCOMPANIES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("COMPANIES") };
            ViewToModuleMap[new string("IXVF_QUT4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVHREDUCATIONFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("HR") };
            ViewToModuleMap[new string("IXVSALESTAXCODES".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SALESTAXCODES") };
            ViewToModuleMap[new string("IXVF_QUT1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVSERVICECALLTYPE and IXVSERVICECALLSTATUS each get a code equal to their view name
            // without the prefix.
            ViewToModuleMap[new string("IXVSERVICECALLTYPE".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICECALLTYPE") };
            ViewToModuleMap[new string("IXVF_OCSV".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_14".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_17".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVHRDATAOWNERSHIPFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("HR") };
            // IXVMRPFORECASTFACT is one of the two MRP views and maps to "MRP". IXVMRPFORECAST,
            // owned by SALES_FORECAST, maps to "MRPFORECAST" further down, and the names differ
            // only by the FACT suffix.
            ViewToModuleMap[new string("IXVMRPFORECASTFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("MRP") };
            ViewToModuleMap[new string("IXVF_OCSI".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVINVPRICEFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("INV") };
            ViewToModuleMap[new string("IXVOADM".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("ADMINISTRATION") };
            ViewToModuleMap[new string("IXVF_CPV1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_POR4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVOBTFFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("GL") };
            ViewToModuleMap[new string("IXVF_CPV4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVSERVICECALLSTATUS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICECALLSTATUS") };
            ViewToModuleMap[new string("IXVF_24".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_22".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVBUSINESSPLACE, from BUSINESS_PLACE, maps to "BUSINESSPLACE".
            ViewToModuleMap[new string("IXVBUSINESSPLACE".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BUSINESSPLACE") };
            ViewToModuleMap[new string("IXVF_21".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVPRICELIST".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PRICELIST") };
            ViewToModuleMap[new string("IXVF_POR1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVINVFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("INV") };
            // IXVCRMPARTNER, from PARTNERS, maps to "CRMPARTNER". IXVCRMPARTNERFACT is a different
            // key and maps to the shared "CRM" code.
            ViewToModuleMap[new string("IXVCRMPARTNER".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMPARTNER") };
            ViewToModuleMap[new string("IXVSEG4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SEG4") };
            // IXVCRMCOMPETITOR, from COMPETITORS, maps to "CRMCOMPETITOR". IXVCRMCOMPETFACT, a
            // SALES_OPPORTUNITIES fact view, maps to "CRM".
            ViewToModuleMap[new string("IXVCRMCOMPETITOR".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("CRMCOMPETITOR") };
            ViewToModuleMap[new string("IXVF_RPD1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVSERVICECONTRACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SERVICECONTRACT") };
            // IXVPAYDIRECTION, singular, maps to the plural code "PAYDIRECTIONS", which matches
            // the PAY_DIRECTIONS module name rather than the view name.
            ViewToModuleMap[new string("IXVPAYDIRECTION".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PAYDIRECTIONS") };
            ViewToModuleMap[new string("IXVF_RPD4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVBPACTFACT is the one view of BUSINESS_PARTNER_ACTIVITY_FACT and maps to
            // "BUSPART".
            ViewToModuleMap[new string("IXVBPACTFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BUSPART") };
            ViewToModuleMap[new string("IXVMRPFORECAST".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("MRPFORECAST") };
            // IXVACCOUNTS, from GL_ACCOUNTS, maps to "ACCOUNTS", not to the "GL" code of the
            // FINANCIALS fact views.
            ViewToModuleMap[new string("IXVACCOUNTS".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("ACCOUNTS") };
            ViewToModuleMap[new string("IXVF_CPI4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_PDN4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_CPI1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_23".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_20".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_PDN1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_5".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_6".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_7".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVBANKOCHHFACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            ViewToModuleMap[new string("IXVF_1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVF_ORPC is a purchasing header view, and its line views IXVF_RPC1 and IXVF_RPC4
            // also map to "PO". IXVF_ORIN, the matching sales header, maps to "SO".
            ViewToModuleMap[new string("IXVF_ORPC".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_3".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // IXVOPRC and IXVOOCR map back to "PROFITCENTERS", as PROFIT_CENTERS above lists them.
            ViewToModuleMap[new string("IXVOPRC".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PROFITCENTERS") };
            ViewToModuleMap[new string("IXVOOCR".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PROFITCENTERS") };
            // The three sales down-payment views IXVF_ODPI, IXVF_DPI1 and IXVF_DPI4 close the
            // SALES_AR list above. Like the rest of that list, they map to "SO".
            ViewToModuleMap[new string("IXVF_ODPI".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_DPI1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            ViewToModuleMap[new string("IXVF_DPI4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("SO") };
            // The three purchasing down-payment views IXVF_ODPO, IXVF_DPO1 and IXVF_DPO4 close the
            // PURCHASING_AP list above and map to "PO".
            ViewToModuleMap[new string("IXVF_ODPO".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_DPO1".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            ViewToModuleMap[new string("IXVF_DPO4".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("PO") };
            // IXVBANKCHH1FACT, IXVBANKCHO1FACT and IXVBANKVPM4FACT are the last three views of the
            // BANKING list, and like the other nine banking views they get "BANK".
            ViewToModuleMap[new string("IXVBANKCHH1FACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            ViewToModuleMap[new string("IXVBANKCHO1FACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
            // This is the last write. The constructor returns without checking that the two tables
            // agree, so a view added to one table but not the other only shows up when some caller
            // looks it up.
            ViewToModuleMap[new string("IXVBANKVPM4FACT".ToCharArray())] = new garlaVik.UDF.Module[] { new Module("BANK") };
        }
    }
}
