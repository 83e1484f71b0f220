// Stand-in for the report server SDK: property bags and their WireOb3 text form. The text form is
// this stand-in's own: a bag is {name=<type><value>,...} where type is s (string), i (int),
// b (bool, 1/0), d (double) or B (a nested bag); '\' escapes \ { } , = in names and strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using BusinessObjects.Enterprise.Properties;

namespace BusinessObjects.Enterprise.Lib.Properties
{
    /// <summary>Names of properties and their numeric ids, shared by everything in the process.</summary>
    public static class IDHelper
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

        static IDHelper()
        {
            string[] known = { "SI_ID", "SI_NAME", "SI_KIND", "SI_PARENTID", "SI_CUID", "SI_MACHINE", "SI_MACHINECHOICE",
                "SI_FILES", "SI_TOTAL", "SI_HIT_DOCS", "SI_HIT_QUERIES", "SI_HIT_CATEGORIES", "SI_HIT_SUGGESTIONS" };
            for (int i = 0; i < known.Length; i++) Register(known[i], i + 1);
        }

        private static void Register(string name, int id)
        {
            s_ids[name] = id;
            s_names[id] = name;
        }

        public static int nameToID(string name)
        {
            lock (s_ids)
            {
                int id;
                if (!s_ids.TryGetValue(name, out id)) Register(name, id = 1000 + s_ids.Count);
                return id;
            }
        }

        public static string idToName(int id) { lock (s_ids) return s_names[id]; }
    }

    public class Property : IProperty
    {
        internal Property(int id, object value) { ID = id; Value = value; }
        public int ID { get; private set; }
        public string Name { get { return IDHelper.idToName(ID); } }
        public object Value { get; set; }
        public PropertyBag PropertyBag { get { return Value as PropertyBag; } }
        /// <summary>A nested bag gives its WireOb3 text, any other value its text.</summary>
        public override string ToString() { return PropertyBag != null ? (string)new WireOb3Packer().pack(PropertyBag, 0, 0, false) : Convert.ToString(Value); }
    }

    /// <summary>Properties by id, in the order they were set.</summary>
    public class PropertyBag : IProperties
    {
        private readonly List<int> m_order = new List<int>();
        private readonly Dictionary<int, Property> m_items = new Dictionary<int, Property>();

        public ICollection Keys { get { return m_order.ToArray(); } }
        internal IEnumerable<Property> Items { get { foreach (int id in m_order) yield return m_items[id]; } }

        public bool containsKey(int id) { return m_items.ContainsKey(id); }

        public void SetProperty(int id, object value)
        {
            Property property;
            if (m_items.TryGetValue(id, out property)) property.Value = value;
            else { m_items[id] = new Property(id, value); m_order.Add(id); }
        }

        public void SetProperty(string name, object value) { SetProperty(IDHelper.nameToID(name), value); }

        public Property getItem(string name) { return getItem(IDHelper.nameToID(name)); }
        public Property getItem(int id) { Property property; return m_items.TryGetValue(id, out property) ? property : null; }
        public IProperty GetProperty(int id) { return getItem(id); }

        public string GetString(int id) { Property p = getItem(id); return p == null || p.Value == null ? null : p.ToString(); }
        public string GetString(string name) { return GetString(IDHelper.nameToID(name)); }
        public int GetInt(int id) { return Convert.ToInt32(getItem(id).Value, CultureInfo.InvariantCulture); }
        public int GetInt(string name) { return GetInt(IDHelper.nameToID(name)); }
        public double GetDouble(string name) { return Convert.ToDouble(getItem(name).Value, CultureInfo.InvariantCulture); }
        public PropertyBag GetPropertyBag(int id) { Property p = getItem(id); return p == null ? null : p.PropertyBag; }
        public PropertyBag GetPropertyBag(string name) { return GetPropertyBag(IDHelper.nameToID(name)); }

        /// <summary>Adds the unpacker's properties to this bag.</summary>
        public void unpack(IBagUnpacker unpacker) { unpacker.unpack(this); }
    }

    /// <summary>An array kept in a bag: its size under a total id, its items under "1".."n".</summary>
    public class PropertyArrayHelper
    {
        private readonly PropertyBag m_bag;
        private readonly int m_totalId;
        public PropertyArrayHelper(PropertyBag bag, int totalId) { m_bag = bag; m_totalId = totalId; }
        public int Count { get { return m_bag == null || !m_bag.containsKey(m_totalId) ? 0 : m_bag.GetInt(m_totalId); } }
        public object get(int index) { return m_bag.getItem(Convert.ToString(index + 1)).Value; }
    }

    public interface IBagPacker
    {
        object pack(PropertyBag bag, int flags, int depth, bool sorted);
    }

    public interface IBagUnpacker
    {
        void initialize(string packed);
        void unpack(PropertyBag bag);
    }

    public class WireOb3Packer : IBagPacker
    {
        public object pack(PropertyBag bag, int flags, int depth, bool sorted)
        {
            StringBuilder text = new StringBuilder();
            Write(bag, text);
            return text.ToString();
        }

        private static void Write(PropertyBag bag, StringBuilder text)
        {
            text.Append('{');
            bool first = true;
            foreach (Property property in bag.Items)
            {
                if (!first) text.Append(',');
                first = false;
                Escape(property.Name, text);
                text.Append('=');
                object value = property.Value;
                if (value is PropertyBag) { text.Append('B'); Write((PropertyBag)value, text); }
                else if (value is bool) text.Append('b').Append((bool)value ? '1' : '0');
                else if (value is int) text.Append('i').Append(((int)value).ToString(CultureInfo.InvariantCulture));
                else if (value is double || value is float) text.Append('d').Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
                else { text.Append('s'); Escape(Convert.ToString(value, CultureInfo.InvariantCulture), text); }
            }
            text.Append('}');
        }

        private static void Escape(string value, StringBuilder text)
        {
            foreach (char c in value ?? "")
            {
                if ("\\{},=".IndexOf(c) >= 0) text.Append('\\');
                text.Append(c);
            }
        }
    }

    public class WireOb3Unpacker : IBagUnpacker
    {
        private string m_text;
        private int m_pos;

        public void initialize(string packed) { m_text = packed; m_pos = 0; }

        public void unpack(PropertyBag bag) { m_pos = 0; Read(bag); }

        private void Expect(char c)
        {
            if (m_pos >= m_text.Length || m_text[m_pos] != c) throw new FormatException("WireOb3: '" + c + "' expected at " + m_pos);
            m_pos++;
        }

        private void Read(PropertyBag bag)
        {
            Expect('{');
            while (m_text[m_pos] != '}')
            {
                string name = Token();
                Expect('=');
                char type = m_text[m_pos++];
                object value;
                switch (type)
                {
                    case 'B': PropertyBag nested = new PropertyBag(); Read(nested); value = nested; break;
                    case 'b': value = Token() == "1"; break;
                    case 'i': value = int.Parse(Token(), CultureInfo.InvariantCulture); break;
                    case 'd': value = double.Parse(Token(), CultureInfo.InvariantCulture); break;
                    case 's': value = Token(); break;
                    default: throw new FormatException("WireOb3: unknown type '" + type + "'");
                }
                bag.SetProperty(name, value);
                if (m_text[m_pos] == ',') m_pos++;
            }
            m_pos++;
        }

        private string Token()
        {
            StringBuilder token = new StringBuilder();
            while (m_pos < m_text.Length && "{},=".IndexOf(m_text[m_pos]) < 0)
            {
                if (m_text[m_pos] == '\\') m_pos++;
                token.Append(m_text[m_pos++]);
            }
            return token.ToString();
        }
    }
}

namespace BusinessObjects.Enterprise.Properties
{
    public interface IProperty
    {
        object Value { get; }
    }

    public interface IProperties
    {
        IProperty GetProperty(int id);
        void SetProperty(int id, object value);
    }
}

namespace BusinessObjects.Enterprise.Properties.Internal
{
    /// <summary>Ids of the known properties, the order IDHelper registers them in.</summary>
    public static class PropertyIds
    {
        public const int SI_ID = 1;
        public const int SI_NAME = 2;
        public const int SI_KIND = 3;
        public const int SI_PARENTID = 4;
        public const int SI_CUID = 5;
        public const int SI_MACHINE = 6;
        public const int SI_MACHINECHOICE = 7;
        public const int SI_FILES = 8;
        public const int SI_TOTAL = BusinessObjects.Enterprise.OcaFramework.OcaPropertyIDs.SI_TOTAL;
        public const int SI_HIT_DOCS = 10;
        public const int SI_HIT_QUERIES = 11;
        public const int SI_HIT_CATEGORIES = 12;
        public const int SI_HIT_SUGGESTIONS = 13;
    }
}

namespace BusinessObjects.Enterprise.OcaFramework
{
    public static class OcaPropertyIDs
    {
        public const int SI_TOTAL = 9;
    }
}
