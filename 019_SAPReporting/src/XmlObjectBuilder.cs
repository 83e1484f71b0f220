/*
 * Fills an object's fields from the attributes under a navigator. Each attribute name is resolved
 * through the field provider, names with no matching field are skipped, and the text is converted
 * to the field's type.
 */
using System;
using System.Reflection;

namespace SAP.Reporting
{
	public interface IAttributeNavigator
	{
		string Name { get;}
		string Value { get;}
		bool Begin();
		bool MoveNext();
		void End();
	}

	public class XmlObjectBuilder
	{
		private XmlObjectBuilder()
		{
		}

		public static void Build(object obj, IAttributeNavigator nav, IFieldInfoProvider fiProvider)
		{
			Type t = obj.GetType();
			// An element without attributes has nothing to copy, and the navigator stays where it is.
			if (!nav.Begin())
				return;
			do {
				object v;
				FieldInfo fi = fiProvider.GetField(nav.Name);
				if (fi != null) {
					v = nav.Value;
					if (fi.FieldType.IsEnum) {
						// Enum text is matched by member name, ignoring case, before the general
						// conversion.
						v = Enum.Parse(fi.FieldType, nav.Value, true);
					}
					v = Convert.ChangeType(v, fi.FieldType);
					fi.SetValue(obj, v);
				}
			} while (nav.MoveNext());
			nav.End();
		}
	}
}
