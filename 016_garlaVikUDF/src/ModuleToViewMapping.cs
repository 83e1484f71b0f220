using System;
using SAP.Reporting;

namespace garlaVik.UDF
{
	/// <summary>
	/// This class holds the mapping between views and modules, so that fields
	/// are added only to relevant views.
	/// </summary>
	public class ModuleToViewMapping
	{
		/// <summary>
		/// Keys are upper-case module names and values are string arrays of view names. Lookups
		/// upper-case the incoming name, so keys stored in any other casing are never found.
		/// </summary>
		private System.Collections.Hashtable moduleToViewMap;
		/// <summary>
		/// Keys are view names and values are Module arrays. Lookups upper-case the view name
		/// first.
		/// </summary>
		private System.Collections.Hashtable viewToModuleMap;




		protected System.Collections.Hashtable ModuleToViewMap 
		{
			get{return moduleToViewMap;}
		}

		protected System.Collections.Hashtable ViewToModuleMap
		{
			get{return viewToModuleMap;}
		}



		public ModuleToViewMapping()
		{
			moduleToViewMap	= new System.Collections.Hashtable();
			viewToModuleMap = new System.Collections.Hashtable();
		}

		


		/// <summary>
		/// This method returns all the views that should have a field added,
		/// if the module is enabled in user-defined fields management.
		/// Modules that are not mapped return an empty String array.
		/// </summary>
		/// <param name="moduleName">The module for which you want to get back the views of</param>
		/// <returns>A String array containing views names</returns>
		public string[] GetViewsForModule(string moduleName)
		{
			string[] views = null;
			// new string(...) builds an equal copy of the upper-cased name. Hashtable hashes
			// strings by value, so the lookup matches the stored key. A null moduleName throws
			// NullReferenceException.
			views = (string[])moduleToViewMap[new string(moduleName.ToUpper().ToCharArray())];

			if(views == null)
			{
				// An unmapped module gets an empty array instead of null, so callers can iterate
				// without a null check.
				views = new string[0];
			}

			return views;
		}




		public Module[] GetModulesForView(string viewName)
		{
			Module[] modules = null;
			// Same lookup pattern as GetViewsForModule. An unknown view yields an empty array.
			modules = (Module[])viewToModuleMap[new string(viewName.ToUpper().ToCharArray())];

			if(modules == null)
			{
				modules = new Module[0];
			}

			return modules;
		}




		/// <summary>Determines whether a specific view should have a specific user-defined field 
		/// added at this time.</summary>
		/// <param name="userDefinedField">The user-defined field that we want to check for</param>
		/// <param name="viewName">The name of the current view</param>
		/// <returns>True if the user-defined field should be added</returns>
		public bool ShallFieldBeAddedToView(UserDefinedField userDefinedField, string viewName)
		{
			string[] viewsWhereFieldShouldBeAdded = null;
			bool addFieldToThisView = false;
			bool shallAddField = false;


			// Pass #1 - setup
			//

			viewsWhereFieldShouldBeAdded = (string[])moduleToViewMap[new string(userDefinedField.ModuleName.ToUpper().ToCharArray())];

			if(viewsWhereFieldShouldBeAdded == null)
			{
				// somebody tried to add fields to a module that is not considered in ModuleToViewMap

				Exception excpt = new Exception("A module was encountered that is not mapped in ModuleToViewMap. " +
					"Module: " + userDefinedField.ModuleName);
				throw excpt;
			}


			// Pass #2 - check to see if this particular view should have the 
			//   user-defined field added
			//

			addFieldToThisView = false;
			foreach(string currentView in viewsWhereFieldShouldBeAdded)
			{
				// Only the incoming view name is upper-cased. Stored view names must already be
				// upper case, or no view will match and the exception below is thrown.
				if(viewName.ToUpper() == currentView)
				{
					addFieldToThisView = true;
					break;
				}
			}


			// The mapping checks run before the measure check. An unmapped module or view
			// therefore throws even for a non-measure field.
			if(!addFieldToThisView)
			{
				// the view is not mapped for the module of the field

				Exception excpt = new Exception("A view was encountered that is not mapped in ModuleToViewMap. " +
					"ViewName: " + viewName + " Module: " + userDefinedField.ModuleName);
				throw excpt;
			}



			// Pass #3 - check the fields types, remove fields of measure type from
			//   views that should not get them.
			// 

			if(userDefinedField.MetaAttributeType == MetaAttributeTypes.FACT_MEASURE)
			{
				if(userDefinedField.ModuleName.ToUpper() == Module.FINANCIALS)
				{
					switch(viewName.ToUpper())
					{
						// For GL, the two views listed here are the only ones that refuse measure
						// fields.
						case(@"IXVOJDTFACT"):
						case(@"IXVOBTFFACT"):
							// fields of measure type should not be added to these views
							shallAddField = false;
							break;

						default:
							// all other views are ok
							shallAddField = true;
							break;
					}
				}
				else if(userDefinedField.ModuleName.ToUpper() == Module.SALES_AR)
				{
					switch(viewName.ToUpper())
					{
						// The sales header views refuse measure fields. Any other mapped SO view,
						// such as a line-level view, accepts them.
						case(@"IXVF_ORDR"):
						case(@"IXVF_OINV"):
						case(@"IXVF_ORDN"):
						case(@"IXVF_ORIN"):
						case(@"IXVF_ODLN"):
						case(@"IXVF_OQUT"):
						case(@"IXVF_OCSI"):
						case(@"IXVF_OCSV"):
						case(@"IXVF_1"):
						case(@"IXVF_2"):
						case(@"IXVF_3"):
						case(@"IXVF_4"):
							// fields of measure type should not be added to these views
							shallAddField = false;
							break;

						default:
							// all other views are ok
							shallAddField = true;
							break;
					}
				}
				else if(userDefinedField.ModuleName.ToUpper() == Module.PURCHASING_AP)
				{
					switch(viewName.ToUpper())
					{
						// Same rule as for sales, applied to the purchasing header views.
						case(@"IXVF_OPOR"):
						case(@"IXVF_OPCH"):
						case(@"IXVF_ORPD"):
						case(@"IXVF_ORPC"):
						case(@"IXVF_OPDN"):
						case(@"IXVF_OCPI"):
						case(@"IXVF_OCPV"):
						case(@"IXVF_13"):
						case(@"IXVF_14"):
						case(@"IXVF_15"):
						case(@"IXVF_16"):
							// fields of measure type should not be added to these views
							shallAddField = false;
							break;

						default:
							// all other views are ok
							shallAddField = true;
							break;
					}
				}
				else
				{
					// measure fields of other modules are added
					shallAddField = true;
				}


			}
			else	
			{
				// the field is not of a measure type, so add it 
				shallAddField = true;
			}



			return shallAddField;
		}





		/// <summary>
		/// Fills ViewToModuleMap from ModuleToViewMap, then writes C# statements that rebuild it. A
		/// view already present in ViewToModuleMap is left unchanged.
		/// </summary>
		protected void makeViewToModuleMap()
		{
			System.IO.StreamWriter stWriter = null;

			int i;


			foreach(string[] viewNames in ModuleToViewMap.Values)
			{
				foreach(string viewName in viewNames)
				{
					// A view shared by several modules is visited once per module. This check
					// computes its module list only on the first visit.
					if(!ViewToModuleMap.ContainsKey(viewName))
					{
						// create a mapping in the view-to-model map
						ViewToModuleMap[viewName] = getModulesForOneView(viewName);
					}
				}
			}


			// The StreamWriter constructor throws if the folder does not exist. In that case the
			// map is already filled, but no file is written.
			stWriter = new System.IO.StreamWriter(@"c:\Temp\ViewToModuleMap.txt");

			foreach(string viewName in ViewToModuleMap.Keys)
			{
				// Example output for a view named by two modules: "tempModules = new Module[2];",
				// then "tempModules[0] = new Module("GL");" and "tempModules[1] = …". A final line
				// assigns the array to the view's key.
				stWriter.WriteLine(@"tempModules = new Module[" + ((Module[])ViewToModuleMap[viewName]).GetLength(0).ToString() + "];");

				i = 0;
				foreach(Module module in (Module[])ViewToModuleMap[viewName])
				{
					stWriter.WriteLine(@"tempModules[" + i + "] = new Module(\"" + module.Name + "\");");
					i++;
				}

				stWriter.WriteLine("ViewToModuleMap[new string(\"" + viewName + "\".ToCharArray())] = tempModules;");
				stWriter.WriteLine();
			}



			stWriter.Close();
		}



		/// <summary>
		/// Collects every module whose view list contains viewName. The comparison is ordinal and
		/// case-sensitive.
		/// </summary>
		private Module[] getModulesForOneView(string viewName)
		{
			System.Collections.ArrayList moduleNames = null;
			Module[] modules = null;

			int i = 0;

			moduleNames = new System.Collections.ArrayList();


			// Module order follows Hashtable enumeration, which is not sorted or
			// insertion-ordered. So the array order can differ between runs that fill the table
			// differently.
			foreach(string moduleName in ModuleToViewMap.Keys)
			{
				foreach(string currentViewName in (string[])ModuleToViewMap[moduleName])
				{
					// A module that lists the same view twice is added twice, and so appears twice
					// in the result.
					if(currentViewName == viewName)
					{
						// this current view belongs to some module, so add it
						// to the ViewToModuleMap
						moduleNames.Add(moduleName);
					}
				}
			}

			// A view named by no module yields an empty array.
			modules = new Module[moduleNames.Count];

			i = 0;
			foreach(string moduleName in moduleNames)
			{
				modules[i] = new Module(moduleName);
				i++;
			}

			return modules;
		}




	}
}
