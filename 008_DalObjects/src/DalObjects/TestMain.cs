/*
 * Command-line driver that reads connection details from a MetaInfo file and opens a metadata
 * connection. Depending on the slash options given, it then prints a meta object's XML, runs
 * hierarchy or input grams, or builds and prints an IXDal dataset for a dimension. Main parses all
 * options first, then loads the MetaInfo, initializes IXDal and the meta connection, and only then
 * acts on the collected option values. Option order therefore does not matter, except for /r,
 * which registers assemblies for COM and exits at once. The static connection fields set by Main
 * are reused by the sample methods, which each open their own connection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;

using garlaVik.EVRALIX.FenreTec;
using IXTypesNET;
using XLR;

namespace DalObjects
{
	#region IXDal test

	public class TestMain
	{
	/// <summary>
	/// Filled only by Main from the selected Database element of the MetaInfo file. The sample
	/// methods read them, so they hold empty strings unless Main has loaded a MetaInfo first.
	/// </summary>
	static string server = "", database = "", userid = "", password = "";
	const string sep = "----------------------------------------" + "\r\n";

	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	public static int Main(string[] args)
	{
		#region Basics
		{
			OperatingSystem os = Environment.OSVersion;
			Console.WriteLine("OS: {0} V{1}", os.Platform.ToString(),
				os.Version.ToString());
		}
		#endregion

		#region Usage
		bool opt_star = false; // default: off

		string mifile = "MetaInfo.xml";
		string partner = "";
		string appname = "garlaVikXLReporting";
		string ingram = "";
		string hgram = "";
		string glbCons = "";

		// Without any arguments the usage text is printed and Main returns 1.
		if (args.Length > 0)
		{
			string whichclient = "";
			string structname = "Application";
			int objid = 0;

			#region Processing optional args

			for (int ctr=0; ctr<args.Length; ctr++)
			{
				string arg = args[ctr];
				// Arguments not starting with a slash are skipped without a message. The second
				// character selects the option and everything after it is the value, so /mfoo.xml
				// gives mifile foo.xml and /m alone gives an empty value.
				if (arg.StartsWith("/"))
				{
					string flag = args[ctr].Substring(2);
					switch (args[ctr].Substring(1,1))
					{
						#region MetaInfo
						case "m" :
						case "M" :
							mifile = flag;
							break;
						#endregion

						#region GlobalConstraint
						case "g" :
						case "G" :
							glbCons = flag;
							break;
						#endregion

						#region HierarchyWriter
						case "h" :
						case "H" :
							hgram = flag;
							break;
						#endregion

						#region Inputgram
						case "i" :
						case "I" :
							ingram = flag;
							break;
						#endregion

                        #region application
						case "a" :
						case "A" :
							appname = flag;
							break;
						#endregion

                        #region Dimension
						case "d" :
						case "D" :
							whichclient = flag;
							break;
						#endregion

						#region partner
						case "p" :
						case "P" :
							partner = flag;
							break;
						#endregion

						#region object id
						case "o" :
						case "O" :
							// An unparsable /o value is reported but leaves objid at 0, which
							// later means no object is listed.
							try
							{
								objid = Convert.ToInt32(flag);
							}
							catch
							{
								Console.WriteLine("Missing object id");
							}
							break;
						#endregion

						#region create registry keys
						case "r" :
						case "R" :
							// Registers the two named DLLs, loaded from the current directory, and
							// this assembly, then ends with 0 without reading the MetaInfo or
							// handling later options.
							RegisterModule(Assembly.LoadFrom("IXTypesNET.dll"));
							RegisterModule(Assembly.LoadFrom("FenreTecNet.dll"));
							RegisterModule(Assembly.GetExecutingAssembly());
							return 0;
						#endregion

						#region unammed parameter
						case "*" :
							opt_star = true;
							break;
						#endregion

						// Any unknown option letter ends the program with exit code 2.
						default :
							Console.WriteLine("Invalid option " + args[ctr]);
							return 2;
					}
				}
			}
			#endregion

			#region Read MetaInfo.xml
			XmlElement xEDb = null;
			XmlDocument xmlMiBase;
			int index;

			try
			{
				xmlMiBase = new XmlDocument();
				xmlMiBase.Load(EncryptFile.GetMetaInfoStream(mifile));
				// The registry value picks which Database element of the MetaInfo is used; index 0
				// is the first.
				index = new RegistryValue("MetaInfoIndex", true, true).ReadInt();
				xEDb = (XmlElement) xmlMiBase.DocumentElement.SelectNodes(
					"Database")[index];
				server = xEDb.GetAttribute("server");
				database = xEDb.GetAttribute("name");
				userid = xEDb.GetAttribute("user");
				password = xEDb.GetAttribute("password");
			}
			catch
			{
				// Any failure, from a missing file to an index beyond the number of Database
				// elements, is reported the same way and returns 0.
				Console.WriteLine("Invalid MetaInfo " + mifile);
				return 0;
			}
			Console.WriteLine("Server: " + server);
			Console.WriteLine("Repository: " + database);
			Console.WriteLine(sep);
			#endregion

			#region Establish the IXDAL connection in order to read Metadata.

			IXDal myIXDal = new IXDal();
			// IXDal loads the application definition from the same MetaInfo file; an unknown
			// application name ends Main with 0.
			if (!myIXDal.Initialize(mifile, appname, "", true))
			{
				Console.WriteLine("Can't find application " + appname);
				return 0;
			}

			CIXMetaConnection MetacC = new CIXMetaConnection();

			DBCustom miSrc;
			DBProvider ax;
			miSrc = new DBCustom (xEDb.GetAttribute("provider"),
				xEDb.GetAttribute("partner"));
			ax = miSrc.Provider;

			string garlaVik = xEDb.GetAttribute("garlaVik");
			// Without a garlaVik attribute, the meta connection opens through the database
			// provider, passing true for the flag argument when no user id is configured.
			// Otherwise the metadata is opened from the XML source named by that attribute.
			if (garlaVik == "")
			{
				MetacC.Open(ax,	"", "",
					userid.Length == 0, server, database,
					userid, password, DalConstants.IXTablesOwner);
			}
			else
			{
				MetacC.OpenXML(garlaVik, xEDb.GetAttribute("partner"));
			}

			// The catalog lists the dimensions of the selected application and is used below to
			// resolve the /d name.
			DimCatalog myCtlg = new DimCatalog(MetacC.MetaObjectStore, appname);

			// Non-zero only when a numeric /o was given; the object is looked up in the
			// Application structure and printed as XML.
			if (objid != 0)
			{
				CIXMetaBase miDim = new CIXMetaBase (MetacC.MetaObjectStore,
					structname);
				if (miDim.Attach(objid))
					Console.WriteLine(miDim.GetXML(true));
				else
					Console.WriteLine("Can't find object " + objid);
			}

			if (partner.Length > 0)
				myIXDal.PartnerDB = partner;

			// Each gram file is processed against the meta store, and the value returned by
			// Execute is printed next to the file name.
			if (hgram.Length > 0)
			{
				HierarchyWriter myBhg = new HierarchyWriter();
				myBhg.Init(MetacC.MetaObjectStore,
					new StreamReader(hgram));

				Console.WriteLine("Reading {0}: {1}", hgram,
					myBhg.Execute());
			}
			if (ingram.Length > 0)
			{
				InputWriter myBi = new InputWriter(MetacC.MetaObjectStore,
					new StreamReader(ingram));
				Console.WriteLine("Reading {0}: {1}", ingram,
					myBi.Execute());
			}

			if (whichclient.Length > 0)
			{
				Console.WriteLine(sep);
				if (myCtlg == null)
					Console.WriteLine("Can't get dimension catalog");
				else
				{
					Dimension myDim;
					myDim = myCtlg.Find(whichclient);
					if (myDim == null)
					{
						Console.WriteLine("Can't find dimension " + whichclient);
						return 0;
					}

					// The global constraint is set before the dimension and its columns are
					// defined. Every attribute of the found dimension is then added as a column of
					// dimension index 0, and the resulting dataset XML is printed.
					myIXDal.GlobalConstraint = glbCons;
					myIXDal.DefineDimension(whichclient, 0);
					foreach (Attribute attr in myDim.AttributeList)
					{
						myIXDal.AddColumn(myIXDal.DefineAttribute(
							attr.IX_Name), 0);
					}
					Console.WriteLine("XML Dataset: " + myDim.IX_Name);
					Console.WriteLine("Meta ID: " + myDim.IX_ID);
					Console.WriteLine("BaseTableName: " + myDim.BaseTableName);
					Console.WriteLine("SysID: " + myDim.SystemIdentifier);
					Console.WriteLine("CustomID: " + myDim.CustomIdentifier);
					Console.WriteLine("HasTree: " + myDim.HasTree.ToString());
					Console.WriteLine("Lookup: " + (myDim.LookupDimension.Length > 0 ? "true" : "false" ));
					Console.WriteLine(myIXDal.GetXML());
				}
			}
			#endregion

		}
		else
		{
			Console.WriteLine("Usage");
			Console.WriteLine("=====\r\n");
			Console.WriteLine("DalObjects {flag}\r\n");
			Console.WriteLine("/a<applicationname>  default: " + appname);
			Console.WriteLine("/h<hierarchygram>    reading with HierarchyWriter");
			Console.WriteLine("/i<inputgram>        reading with InputWriter");
			Console.WriteLine("/m<metainfofilename> default: " + mifile);
			Console.WriteLine("/o<objectid>         listing meta object xml");
			Console.WriteLine("/p<partnerdatabase>  name of partner db (DatabaseId from table Databases)");
			Console.WriteLine("/d<dimensionname>    listing dimension xml using IXDAL");
			Console.WriteLine("/g<globalconstraint> list of constraints (&Val&='xxx')");
		}
		#endregion

		if (opt_star == false)
			return 1;

		return 0;
	}

	/// <summary>
	/// Sample of using IXDAL
	///
	/// server and database are taken from metainfo.xml
	/// </summary>
	/// <param name="strPartnerDb"></param>
	static void IXDalSample (string strPartnerDb)
	{
		// Builds a query on the FACT dataset at dimension index 1. It limits the period code to
		// 200001 through 200006, uses the period sum as the value column, adds two account segment
		// codes, and then prints the dataset XML.
		IXDal myIXDal = new IXDal();
		myIXDal.Initialize("MetaInfo.xml", "garlaVikXLReporting", "");

		if (strPartnerDb.Length > 0)
			myIXDal.PartnerDB = strPartnerDb;

		// FACT= dataset
		//
		myIXDal.DefineDimension("FACT", 1);

		int ixAtr;
		ixAtr = myIXDal.DefineForeignAttribute("PER","Code");
		myIXDal.AddColumn(ixAtr, 1);

		// 200001 <= PER.Code <= 200006
		//
		myIXDal.AddConstraint(myIXDal.Op3(DALOP.dalopBetween, ixAtr,
			myIXDal.DefineConstant("200001"), myIXDal.DefineConstant("200006")));

		// add Amount allocated to the given period
		//
		myIXDal.AddColumn(myIXDal.DefineAttribute("GL_SUM_PERDBLNC"), 0);

		// add account segments

		ixAtr = myIXDal.DefineForeignAttribute("SEG1", "AccountNumber");
		myIXDal.AddColumn(ixAtr, 1);

		ixAtr = myIXDal.DefineForeignAttribute("SEG2", "AccountNumber");
		myIXDal.AddColumn(ixAtr, 1);

		// output of the Xml-DataSet
		//
		Console.WriteLine(myIXDal.GetXML());
	}

	static void TreeSample (DBProvider provider)
	{
		// Opens its own meta connection with the static credentials and lists the application
		// names. For each dimension of the first application that has a tree, it prints every tree
		// of that dimension's structure in flat form.
		CIXMetaConnection myMC = new CIXMetaConnection();

		myMC.Open(provider, "", "",
			userid.Length == 0, server, database,
	  userid, password, DalConstants.IXTablesOwner);

		IIXMetaObjectStore myIos = myMC.MetaObjectStore;

		AppCatalog myApp = new AppCatalog(myIos);

		Console.WriteLine(String.Join(",", myApp.GetNames()));

		foreach (int dim in myApp[0].Dimensions)
		{
			Dimension d = new Dimension(myIos, dim);
			Console.WriteLine(d.IX_Name);

			if (d.HasTree)
			{
				// The structure dimension holding the tree nodes is taken from the tree's first
				// tree node entry; TreeReader reads the available tree codes in its constructor.
				Dimension struc = new Dimension(myIos,
					d.TreeRef.Treenodes[0]);
				Console.WriteLine("Tree: " + d.TreeRef.IX_Name
					+ " (Struct " + struc.IX_Name + ")");
				TreeReader myReader = new TreeReader(struc);
				// Flat result without join: each node carries a Lvl depth and its raw code, and
				// the reader appends the code lookup to the output.
				myReader.ResultType = trType.trtFlat;
				myReader.Joined = false;
				Console.WriteLine("Tree codes: " +
					String.Join(",", myReader.Trees));

				foreach (string tree in myReader.Trees)
				{
					Console.WriteLine("***** " + tree + " *****\r\n" +
						myReader.GetTree(tree));
				}
			}
		}
	}

	static void FactSample (DBProvider provider)
	{
		// Queries the Transactions dimension of the first application, grouped by Period and Unit
		// with Amount summed. It is constrained by a period range, an account that is not the
		// given value, and a unit selection.
		CIXMetaConnection myMC = new CIXMetaConnection();

		myMC.Open(provider, "", "",
			userid.Length == 0, server, database,
			userid, password, DalConstants.IXTablesOwner);

		IIXMetaObjectStore myIos = myMC.MetaObjectStore;

		AppCatalog myApp = new AppCatalog(myIos);
		DimCatalog myCatTrans = new DimCatalog(myIos, myApp.GetNames()[0]);
		Dimension myDimTransactions = myCatTrans.Find("Transactions");
		Dimension myDimAccounts = myCatTrans.Find("Accounts");
		Dimension myDimPeriods = myCatTrans.Find("Periods");
		Dimension myDimClients = myCatTrans.Find("Clients");

		SubsetReader myX = new SubsetReader(myDimTransactions);

		SelAttribute pa = myX.DefineAttribute("Period");
		myX.Aggregate("Period", DALAggrType.dalaggrGroupBy);

		SelAttribute from_day = myX.DefineConstant("9912:2001");
		SelAttribute till_day = myX.DefineConstant("9912");

		SelAttribute where = myX.CalculateAttribute (DALOP.dalopRange,
			pa, from_day);

		// The account selection is wrapped in a NOT and then ANDed with the period range into one
		// constraint.
		SelAttribute account = myX.CalculateAttribute (DALOP.dalopNot,
			myX.DefineAttribute(
				"Account", null, "3010"));

		myX.AddConstraint(myX.CalculateAttribute(DALOP.dalopAnd,
			account, where));

		myX.AddConstraint(myX.DefineAttribute("Unit", "31:32"));

		myX.Aggregate("Unit", DALAggrType.dalaggrGroupBy);
		myX.Aggregate("Amount", DALAggrType.dalaggrSum);

		Console.WriteLine(myX.XML());
	}

	static void ReportsSample (DBProvider provider)
	{
		CIXMetaConnection myMC = new CIXMetaConnection();

		myMC.Open(provider, "", "",
			userid.Length == 0, server, database,
			userid, password, DalConstants.IXTablesOwner);

		IIXMetaObjectStore myIos = myMC.MetaObjectStore;

		// Loads the ReportStruct dimension of the application by path and prints the hierarchy XML
		// and the detail for node "3".
		Hierarchy myHierarchy = new Hierarchy(new Dimension(myIos,
			"garlaVikXLReporting/ReportStruct"));

		Console.WriteLine(myHierarchy.XML);
		Console.WriteLine(myHierarchy.Detail("3", true));
	}

	static void RegisterModule (Assembly ass)
	{
		#region COM registration
		// Registers the assembly in the registry with its code base so COM clients can locate it
		// by path. It then registers each COM-registrable type's class object for the running
		// process and prints each type's name and GUID.
		RegistrationServices regService;
		regService = new RegistrationServices();

		regService.RegisterAssembly(ass,
			AssemblyRegistrationFlags.SetCodeBase);

		// The format string and a line of 80 dashes are joined before formatting, so the dashes
		// follow the location line.
		Console.WriteLine("\r\nAssembly {0} registered (Location: {1})\n" +
			new String( '-', 80), ass.FullName, ass.Location);

		Type[] types = regService.GetRegistrableTypesInAssembly(ass);
		Guid g;
		foreach (Type comtype in types)
		{
			g = comtype.GUID;
			regService.RegisterTypeForComClients(comtype, ref g);
			Console.WriteLine("  {1}  {0}", comtype.FullName,
				g.ToString());
		}
		#endregion
	}
	}
	#endregion
}
