/*
 * Loads a small meta repository from the test data folder in two ways: into a MetaStore with
 * ImportXML and into a CIXMetaConnection with OpenXML. The tests check that both see the same
 * classes, object paths, property values and references. Further tests round-trip the repository
 * through Export, MetaNetToMetaStore and ExportXML, add a child object in memory, and merge a
 * partner file. Others convert a store with a clashing class name into the connection and compile
 * the C# that GenerateCode writes. The two Paths overloads turn either model into a sorted array
 * of object paths, so the models can be compared directly.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using garlaVik.EVRALIX.FenreTec;
using garlaVik.Meta;
using Microsoft.CSharp;
using Xunit;

namespace BackEnd.Tests
{
	public class MetaTests
	{
		static string Repository => BelleriaDataAdapterTests.Data("meta.xml");

		/// <summary>
		/// Opens a repository file; the second argument stays empty here, while the partner test
		/// passes a second file in that place.
		/// </summary>
		static CIXMetaConnection Open(string file)
		{
			var conn = new CIXMetaConnection();
			conn.OpenXML(file, "");
			return conn;
		}

		/// <summary>
		/// Sorting makes the comparison independent of the order in which each model keeps its
		/// objects.
		/// </summary>
		static string[] Paths(CIXMetaConnection conn) =>
			conn.MetaObjectStore.GetObjects().Cast<IIXMetaObject>().Select(o => o.Path).OrderBy(p => p).ToArray();

		static string[] Paths(MetaStore store)
		{
			var paths = new System.Collections.Generic.List<string>();
			// The store is walked with a callback that collects each visited path, then sorted
			// like the other overload.
			store.MetaObjects.ProcessAllObjects(mo => paths.Add(mo.Path));
			return paths.OrderBy(p => p).ToArray();
		}

		[Fact]
		public void RepositoryLoadsAlikeThroughStoreAndObjectModel()
		{
			var store = new MetaStore();
			store.ImportXML(Repository);
			CIXMetaConnection conn = Open(Repository);

			// The repository holds two classes, Module and Table, and three objects: Sales with
			// INV1 and OINV beneath it.
			Assert.Equal(2, store.MetaClassCount);
			Assert.Equal(new[] { "Module", "Table" }, conn.MetaClassStore.GetMetaClasses().Select(c => c.Name).OrderBy(n => n));
			Assert.Equal(new[] { "Sales", "Sales/INV1", "Sales/OINV" }, Paths(store));
			Assert.Equal(Paths(store), Paths(conn));
			IIXMetaObject lines = conn.MetaObjectStore.FindByPath("Sales/INV1");
			// INV1 has a Columns value of 30 and a Header reference that resolves to exactly one
			// object, OINV.
			Assert.Equal(30, lines["Columns"].Value);
			Assert.Equal("OINV", lines["Header"].GetRefObjects().Single().Name);

			MetaObject sales = store.FindMetaObject("Sales");
			// The children are gathered from every list in the Sales object's aggregates; removing
			// Sales must also drop both of them from the ID index.
			int[] children = sales.Aggregates.SelectMany(l => l.Cast<MetaObject>()).Select(o => o.ID).ToArray();
			Assert.Equal(2, children.Length);
			store.RemoveMetaObject(sales);
			Assert.All(children, id => Assert.Null(store.MetaObjects.FindById(id)));

			// A class converted in beside one of the same name is renamed, and keeps its own property definitions.
			var more = new MetaStore();
			// The second store defines a class with the same name as a loaded one but with ID 9,
			// plus an Owner property that associates back to that class.
			var module = new MetaClass { ID = 9, Name = "Module" };
			more.MetaClasses.AddMetaClass(module);
			module.AddPropertyDef(new MetaPropertyDef(module, more.MetaClasses) { ID = 50, SeqNo = 1, Name = "Owner", PropertyType = garlaVik.Meta.PropType.PropTypeAssociate, RelatedMetaClass = module });
			Assert.True(new MetaConverter().MetaStoreToMetaNet(conn, more));
			// After conversion the class is found by ID 9 under another name, its Owner property
			// still points at itself, and the loaded Module class has no Owner property.
			IIXMetaClass renamed = conn.MetaClassStore[9];
			Assert.NotEqual("Module", renamed.Name);
			Assert.Same(renamed, renamed["Owner"].RelatedMetaClass);
			Assert.Null(conn.MetaClassStore["Module"]["Owner"]);
		}

		[Fact]
		public void ExportReadsBackThroughOpenXmlAndThroughTheStore()
		{
			string dir = Priv.TempDir();
			string exported = Path.Combine(dir, "export.xml");
			IIXMetaObjectStore objects = Open(Repository).MetaObjectStore;
			// The export's output file is reopened with OpenXML below to show that it reads back
			// with the same paths and references.
			objects.Export(exported, "garlaVik+", true, true, true, false);
			// Writing the branch fails on an access string with no right in it, and the caller is told.
			Assert.Throws<System.IndexOutOfRangeException>(() => objects.ExportBranch(objects.FindByPath("Sales"), "", Path.Combine(dir, "branch.xml")));
			CIXMetaConnection again = Open(exported);
			Assert.Equal(new[] { "Sales", "Sales/INV1", "Sales/OINV" }, Paths(again));
			Assert.Equal("OINV", again.MetaObjectStore.FindByPath("Sales/INV1")["Header"].GetRefObjects().Single().Name);

			var store = new MetaStore();
			// The reopened connection is converted into an empty store, a class named Note with no
			// objects is added, and the store is exported and imported again; the class count, the
			// paths and the Sales object's single value must survive.
			Assert.True(new MetaConverter().MetaNetToMetaStore(again, store));
			store.MetaClasses.AddMetaClass("Note");
			string written = Path.Combine(dir, "store.xml");
			store.ExportXML(written, "srv", "demo", "garlaVik+", true, true, true, true);
			var reread = new MetaStore();
			reread.ImportXML(written);
			Assert.Equal(store.MetaClassCount, reread.MetaClassCount);
			Assert.Equal(Paths(again), Paths(reread));
			Assert.Equal("SAL", reread.FindMetaObject("Sales").Values.Cast<MetaValue>().Single().Value);
		}

		[Fact]
		public void NewChildInXmlModeGetsAnIdAndItsPlace()
		{
			CIXMetaConnection conn = Open(Repository);
			IIXMetaObject sales = conn.MetaObjectStore.FindByPath("Sales");
			// Sales's Tables property already references IDs 2 and 3, so the new object OCRD gets
			// 4, takes Sales/OCRD as its path and is appended last to that reference list.
			int id = conn.MetaObjectStore.AddChildObject(sales, sales["Tables"].PropertyDef.ID, "OCRD");

			Assert.Equal(4, id);
			Assert.Equal("Sales/OCRD", conn.MetaObjectStore[id].Path);
			Assert.Equal(new[] { 2, 3, 4 }, sales["Tables"].GetRefIds().OrderBy(i => i));
			Assert.Equal("OCRD", sales["Tables"].GetRefObjects().Last().Name);
		}

		[Fact]
		public void PartnerFileWithClassDefinitionsAddsItsObjects()
		{
			var conn = new CIXMetaConnection();
			// Passing the partner file as the second argument adds its Purchasing objects beside
			// the Sales ones while the class count stays at two.
			conn.OpenXML(Repository, BelleriaDataAdapterTests.Data("meta-partner.xml"));
			Assert.Equal(new[] { "Purchasing", "Purchasing/OPCH", "Sales", "Sales/INV1", "Sales/OINV" }, Paths(conn));
			Assert.Equal(2, conn.MetaClassStore.GetMetaClasses().Count());
			Assert.Equal(14, conn.MetaObjectStore.FindByPath("Purchasing/OPCH")["Columns"].Value);
		}

		[Fact]
		public void GeneratedCodeCompilesAndNamesTheProperties()
		{
			string file = Path.Combine(Priv.TempDir(), "Meta.cs");
			Open(Repository).MetaClassStore.GenerateCode(file, "");
			string code = File.ReadAllText(file);

			// The generated source is compiled in memory against System, System.Data and the
			// assembly holding CIXMetaConnection; only errors fail the test, and warnings are
			// filtered out.
			var options = new CompilerParameters { GenerateInMemory = true };
			options.ReferencedAssemblies.Add("System.dll");
			options.ReferencedAssemblies.Add("System.Data.dll");
			options.ReferencedAssemblies.Add(typeof(CIXMetaConnection).Assembly.Location);
			CompilerResults result = new CSharpCodeProvider().CompileAssemblyFromSource(options, code);
			Assert.Empty(result.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
			// The Table class and its Columns property are expected to appear in the code under
			// these names.
			Assert.Contains("CIXTable", code);
			Assert.Contains("Columns", code);
		}
	}
}
