// Stand-in for the ERP client's UI interface (SAPbouiCOM), which can't be had here: only the members
// this program calls. There is no client and nothing is drawn: a host (the example or a test) creates an
// Application and sets it as Application.Running; SboGuiApi connects to that one. LoadBatchActions makes
// forms from their SRF XML (form, datasource, item, column and FormMenu nodes). The host plays the user
// through Form.PressItem / RightClick / KeyDown / Resize / Close and MenuItem.Activate; each raises the
// before and after events to the hooked handlers (within the filter set), and in between does what the
// client does: folders switch the pane, the OK button ("1") finds, adds or updates the record in the
// in-memory Database, the record menus (1281 find, 1282 add, 1283 remove, 1284/1285 record status,
// 1286 close) change the mode or the record. Message boxes answer MessageBoxAnswer and are kept, as are
// status bar messages. A menu no form declared opens an empty form of that type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SAPbouiCOM
{
    public interface SboGuiApi
    {
        void Connect(string connectionString);
        Application GetApplication(int index);
    }

    public class SboGuiApiClass : SboGuiApi
    {
        private Application m_app;

        /// <summary>
        /// The connection string is ignored in this stub, which takes whatever Application the host
        /// set as Running; the real SboGuiApi uses the string to connect to a running ERP client.
        /// </summary>
        public void Connect(string connectionString)
        {
            if (Application.Running == null) throw new InvalidOperationException("No ERP client is running");
            m_app = Application.Running;
        }

        /// <summary>
        /// The index is ignored in this stub, which returns the one Application from Connect, or
        /// null before Connect.
        /// </summary>
        public Application GetApplication(int index) { return m_app; }
    }

    public delegate void ItemEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void RightClickEventHandler(ref ContextMenuInfo eventInfo, out bool BubbleEvent);
    public delegate void MenuEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void FormDataEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);

    public class Application
    {
        public static Application Running { get; set; }

        private EventFilters m_filters;

        public Application(string userName, string password)
        {
            Company = new Company(userName, password);
            Forms = new Forms();
            Menus = new Menus(this);
            Language = BoLanguages.ln_English;
            MessageBoxAnswer = 1;
            MessageBoxes = new List<string>();
            StatusBarMessages = new List<string>();
            Database = new Dictionary<string, List<Dictionary<string, string>>>();
        }

        public Company Company { get; private set; }
        public Forms Forms { get; private set; }
        public Menus Menus { get; private set; }
        public BoLanguages Language { get; set; }

        /// <summary>The button the user presses in every message box (1 is the first).</summary>
        public int MessageBoxAnswer { get; set; }
        public List<string> MessageBoxes { get; private set; }
        public List<string> StatusBarMessages { get; private set; }
        /// <summary>The company's tables: rows of field values by table name.</summary>
        public Dictionary<string, List<Dictionary<string, string>>> Database { get; private set; }

        public event ItemEventHandler ItemEvent;
        public event RightClickEventHandler RightClickEvent;
        public event MenuEventHandler MenuEvent;
        public event FormDataEventHandler FormDataEvent;

        public void LoadBatchActions(ref string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlElement node in doc.SelectNodes("descendant::form"))
            {
                Form form = Forms.Find(node.GetAttribute("uid"));
                if (form == null) form = new Form(this, node);
                Forms.Add(form);
                form.Mode = BoFormMode.fm_ADD_MODE;
                if (node.GetAttribute("visible") == "1") form.Visible = true;
            }
        }

        /// <summary>
        /// No dialog is shown in this stub, and the default button and the captions are ignored. It
        /// records the text and returns MessageBoxAnswer, where the real client waits for the user
        /// and returns the button they pressed.
        /// </summary>
        public int MessageBox(string text, int defaultButton, string button1, string button2, string button3)
        {
            MessageBoxes.Add(text);
            return MessageBoxAnswer;
        }

        /// <summary>
        /// This stub only records the text and ignores the time and error flag, where the real
        /// client shows the message in its status bar.
        /// </summary>
        public void SetStatusBarMessage(string text, BoMessageTime seconds, bool isError)
        {
            StatusBarMessages.Add(text);
        }

        public void SetFilter(EventFilters filters) { m_filters = filters; }

        internal List<Dictionary<string, string>> Table(string name)
        {
            List<Dictionary<string, string>> rows;
            if (!Database.TryGetValue(name, out rows)) Database[name] = rows = new List<Dictionary<string, string>>();
            return rows;
        }

        private bool Passes(BoEventTypes type, Form form)
        {
            if (m_filters == null) return true;
            EventFilter filter = m_filters.Find(type);
            return filter != null && (form == null || filter.Passes(form.TypeEx));
        }

        /// <summary>Calls each handler (when the filter passes the event); false when one stops the event.</summary>
        private bool Raise(Delegate handlers, BoEventTypes type, Form form, Func<Delegate, bool> call)
        {
            bool result = true;
            if (handlers == null || !Passes(type, form)) return true;
            foreach (Delegate handler in handlers.GetInvocationList()) result &= call(handler);
            return result;
        }

        internal bool RaiseItemEvent(Form form, ItemEvent e)
        {
            return Raise(ItemEvent, e.EventType, form, h => { bool bubble; ((ItemEventHandler)h)(form.UniqueID, ref e, out bubble); return bubble; });
        }

        internal bool RaiseRightClick(Form form, ContextMenuInfo e)
        {
            return Raise(RightClickEvent, BoEventTypes.et_RIGHT_CLICK, form, h => { bool bubble; ((RightClickEventHandler)h)(ref e, out bubble); return bubble; });
        }

        internal bool RaiseMenuEvent(MenuEvent e)
        {
            return Raise(MenuEvent, BoEventTypes.et_MENU_CLICK, null, h => { bool bubble; ((MenuEventHandler)h)(ref e, out bubble); return bubble; });
        }

        internal bool RaiseFormDataEvent(Form form, BusinessObjectInfo e)
        {
            return Raise(FormDataEvent, e.EventType, form, h => { bool bubble; ((FormDataEventHandler)h)(ref e, out bubble); return bubble; });
        }
    }

    /// <summary>The company the client is logged on to.</summary>
    public class Company
    {
        private readonly string m_user, m_password;
        internal Company(string user, string password) { m_user = user; m_password = password; }

        /// <summary>The logon context a new data-interface company takes over: "user;password".</summary>
        public string GetConnectionContext(string cookie) { return m_user + ";" + m_password; }
    }

    public class Menus
    {
        private readonly Application m_app;
        private readonly Dictionary<string, MenuItem> m_items = new Dictionary<string, MenuItem>();
        internal Menus(Application app) { m_app = app; }

        /// <summary>
        /// An id that no form registered gives a new caption-less MenuItem in this stub, which
        /// Activate then treats as opening a form of that type; the real Menus.Item throws for a
        /// menu that does not exist.
        /// </summary>
        public MenuItem Item(object id)
        {
            MenuItem item;
            string uid = Convert.ToString(id);
            return m_items.TryGetValue(uid, out item) ? item : new MenuItem(m_app, uid, null);
        }

        internal void Register(string uid, string caption)
        {
            if (!m_items.ContainsKey(uid)) m_items[uid] = new MenuItem(m_app, uid, caption);
        }
    }

    public class MenuItem
    {
        private readonly Application m_app;
        internal MenuItem(Application app, string uid, string caption)
        {
            m_app = app; UID = uid; String = caption; Enabled = true;
        }
        public string UID { get; private set; }
        public string String { get; private set; }
        public bool Enabled { get; set; }

        /// <summary>Chooses the menu: a record menu acts on the active form, a menu no form declared
        /// opens an empty form of that type and makes it the active one.</summary>
        public void Activate()
        {
            if (!Enabled) return;
            if (String == null && (UID.Length != 4 || !UID.StartsWith("128")))
            {
                Form opened = new Form(m_app, UID);
                m_app.Forms.Add(opened);
                opened.Visible = true;
                return;
            }
            MenuEvent e = new MenuEvent { MenuUID = UID, BeforeAction = true };
            if (!m_app.RaiseMenuEvent(e)) return;
            Form form = m_app.Forms.ActiveForm;
            if (form != null)
            {
                switch (UID)
                {
                    case "1281": form.Mode = BoFormMode.fm_FIND_MODE; break;
                    case "1282": form.Mode = BoFormMode.fm_ADD_MODE; break;
                    case "1283": form.Remove(); break;
                    case "1284":
                    case "1285": form.Mode = BoFormMode.fm_OK_MODE; break;
                    case "1286": form.Close(); break;
                }
            }
            m_app.RaiseMenuEvent(new MenuEvent { MenuUID = UID, BeforeAction = false });
        }
    }

    public class Forms
    {
        private readonly List<Form> m_forms = new List<Form>();
        private readonly List<Form> m_known = new List<Form>();

        /// <summary>A loaded form goes under the open ones; it comes to the top when it is shown.</summary>
        internal void Add(Form form)
        {
            if (!m_known.Contains(form)) m_known.Add(form);
            if (!m_forms.Contains(form)) m_forms.Insert(0, form);
        }
        internal void Remove(Form form) { m_forms.Remove(form); }
        internal Form Find(string uid) { return m_known.FirstOrDefault(f => f.UniqueID == uid); }

        /// <summary>Moves the form to the top; the one below is deactivated.</summary>
        internal void Activate(Form form)
        {
            Form previous = ActiveForm;
            m_forms.Remove(form);
            m_forms.Add(form);
            if (previous != null && previous != form) previous.RaiseAfter(BoEventTypes.et_FORM_DEACTIVATE);
            form.RaiseAfter(BoEventTypes.et_FORM_ACTIVATE);
        }

        public Form Item(object uid)
        {
            Form form = m_forms.FirstOrDefault(f => f.UniqueID == Convert.ToString(uid));
            if (form == null) throw new ArgumentException("Form - Invalid Form: " + uid);
            return form;
        }

        public Form ActiveForm { get { return m_forms.Count == 0 ? null : m_forms[m_forms.Count - 1]; } }
        public int Count { get { return m_forms.Count; } }
    }

    public class FormSettings
    {
        public string MatrixUID { get; set; }
    }

    public class Form
    {
        private static int s_count;
        private readonly Application m_app;
        private BoFormMode m_mode = BoFormMode.fm_ADD_MODE;
        private bool m_visible;

        internal Form(Application app, string typeEx)
        {
            m_app = app;
            TypeEx = typeEx;
            UniqueID = "F_" + (++s_count);
            Items = new Items(this);
            DataSources = new DataSources();
            Settings = new FormSettings();
            PaneLevel = 1;
        }

        internal Form(Application app, XmlElement node) : this(app, node.GetAttribute("FormType"))
        {
            if (node.GetAttribute("uid") != "") UniqueID = node.GetAttribute("uid");
            foreach (XmlElement source in node.SelectNodes("descendant::datasource"))
                DataSources.DBDataSources.Add(new DBDataSource(app, source.GetAttribute("tablename")));
            foreach (XmlElement item in node.SelectNodes("descendant::item"))
                Items.Add(new Item(this, item));
            foreach (XmlElement menu in node.SelectNodes("FormMenu//Menu"))
                app.Menus.Register(menu.GetAttribute("UniqueID"), menu.GetAttribute("String"));
        }

        internal Application App { get { return m_app; } }
        public string UniqueID { get; private set; }
        public string TypeEx { get; private set; }
        public Items Items { get; private set; }
        public DataSources DataSources { get; private set; }
        public FormSettings Settings { get; private set; }
        public int PaneLevel { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool FormatSearchEnabled { get; private set; }
        public int FrozenCount { get; private set; }
        /// <summary>The edit text or cell that has the focus.</summary>
        public string ActiveItem { get; internal set; }

        /// <summary>Setting find or add mode blanks the record, as the client does.</summary>
        public BoFormMode Mode
        {
            get { return m_mode; }
            set
            {
                m_mode = value;
                if (value == BoFormMode.fm_ADD_MODE || value == BoFormMode.fm_FIND_MODE) Blank();
            }
        }

        public bool Visible
        {
            get { return m_visible; }
            set
            {
                bool show = value && !m_visible;
                m_visible = value;
                if (show) m_app.Forms.Activate(this);
            }
        }

        /// <summary>The user brings the form to the top.</summary>
        public void Select() { m_app.Forms.Activate(this); }

        public void Freeze(bool freeze) { FrozenCount += freeze ? 1 : -1; }
        /// <summary>
        /// Does nothing in this stub, where the real Update redraws the form.
        /// </summary>
        public void Update() { }
        public void EnableFormatSearch() { FormatSearchEnabled = true; }

        internal DBDataSource Header { get { return DataSources.DBDataSources.Count == 0 ? null : DataSources.DBDataSources.Item(0); } }
        private IEnumerable<Matrix> Matrices { get { return Items.All.Select(i => i.Specific).OfType<Matrix>(); } }

        /// <summary>An empty record: one blank header record, no lines.</summary>
        internal void Blank()
        {
            for (int i = 0; i < DataSources.DBDataSources.Count; i++)
            {
                DataSources.DBDataSources.Item(i).Clear();
                if (i == 0) DataSources.DBDataSources.Item(i).InsertRecord(0);
            }
            foreach (Matrix matrix in Matrices) matrix.LoadFromDataSourceEx(false);
        }

        internal void RaiseAfter(BoEventTypes type)
        {
            m_app.RaiseItemEvent(this, new ItemEvent(this, type, "", false));
        }

        private bool Raise(ItemEvent e, Func<bool> action)
        {
            if (!m_app.RaiseItemEvent(this, e)) return false;
            if (!action()) return false;
            m_app.RaiseItemEvent(this, e.After());
            return true;
        }

        /// <summary>The user presses an item (a matrix cell when row and column are given).</summary>
        public bool PressItem(string itemUID, int row = 0, string colUID = "")
        {
            ItemEvent e = new ItemEvent(this, BoEventTypes.et_ITEM_PRESSED, itemUID, true) { Row = row, ColUID = colUID };
            return Raise(e, () =>
            {
                Item item = Items.Item(itemUID);
                if (item.Specific is Folder) ((Folder)item.Specific).Select();
                else if (itemUID == "1") return Submit();
                return true;
            });
        }

        public bool KeyDown(string itemUID, int row, string colUID, int charCode)
        {
            ItemEvent e = new ItemEvent(this, BoEventTypes.et_KEY_DOWN, itemUID, true) { Row = row, ColUID = colUID, CharPressed = charCode };
            return Raise(e, () => true);
        }

        public bool Resize(int width, int height)
        {
            return Raise(new ItemEvent(this, BoEventTypes.et_FORM_RESIZE, "", true), () =>
            {
                Width = width;
                Height = height;
                return true;
            });
        }

        /// <summary>The user right-clicks an item; row -1 and no column is outside the matrix cells.</summary>
        public bool RightClick(string itemUID, int row, string colUID)
        {
            ContextMenuInfo e = new ContextMenuInfo { FormUID = UniqueID, ItemUID = itemUID, Row = row, ColUID = colUID, BeforeAction = true };
            if (!m_app.RaiseRightClick(this, e)) return false;
            m_app.RaiseRightClick(this, new ContextMenuInfo { FormUID = UniqueID, ItemUID = itemUID, Row = row, ColUID = colUID });
            return true;
        }

        public bool Close()
        {
            return Raise(new ItemEvent(this, BoEventTypes.et_FORM_CLOSE, "", true), () =>
            {
                m_visible = false;
                m_app.Forms.Remove(this);
                if (m_app.Forms.ActiveForm != null) m_app.Forms.ActiveForm.RaiseAfter(BoEventTypes.et_FORM_ACTIVATE);
                return true;
            });
        }

        private bool RaiseData(BoEventTypes type, bool before, string key)
        {
            return m_app.RaiseFormDataEvent(this, new BusinessObjectInfo
            {
                FormUID = UniqueID, EventType = type, BeforeAction = before, ActionSuccess = !before,
                ObjectKey = key == null ? null : "<DocumentParams><DocEntry>" + key + "</DocEntry></DocumentParams>"
            });
        }

        /// <summary>The OK button: finds, adds or updates the record, by mode.</summary>
        private bool Submit()
        {
            DBDataSource header = Header;
            if (header == null) return true;
            foreach (Matrix matrix in Matrices) matrix.FlushToDataSource();
            List<Dictionary<string, string>> table = m_app.Table(header.TableName);
            switch (m_mode)
            {
                case BoFormMode.fm_FIND_MODE:
                    Dictionary<string, string> criteria = header.Size == 0 ? new Dictionary<string, string>() : header.Record(0);
                    Dictionary<string, string> found = table.FirstOrDefault(row => criteria.All(c => c.Value == "" || (row.ContainsKey(c.Key) && row[c.Key] == c.Value)));
                    if (found == null)
                    {
                        m_app.SetStatusBarMessage("No matching records found", BoMessageTime.bmt_Short, true);
                        return false;
                    }
                    Load(found);
                    m_mode = BoFormMode.fm_OK_MODE;
                    return true;
                case BoFormMode.fm_ADD_MODE:
                    if (!RaiseData(BoEventTypes.et_FORM_DATA_ADD, true, null)) return false;
                    int entry = table.Select(r => r.ContainsKey("DocEntry") ? int.Parse(r["DocEntry"]) : 0).DefaultIfEmpty(0).Max() + 1;
                    Store(entry.ToString(), true);
                    Blank();
                    RaiseData(BoEventTypes.et_FORM_DATA_ADD, false, entry.ToString());
                    return true;
                case BoFormMode.fm_UPDATE_MODE:
                    if (!RaiseData(BoEventTypes.et_FORM_DATA_UPDATE, true, null)) return false;
                    string key = header.GetValue("DocEntry", 0);
                    Store(key, false);
                    m_mode = BoFormMode.fm_OK_MODE;
                    RaiseData(BoEventTypes.et_FORM_DATA_UPDATE, false, key);
                    return true;
            }
            return true;
        }

        private static bool OfEntry(Dictionary<string, string> row, string entry)
        {
            string value;
            return row.TryGetValue("DocEntry", out value) && value == entry;
        }

        /// <summary>Writes the header and its lines under the entry, replacing what it had.</summary>
        private void Store(string entry, bool insert)
        {
            List<Dictionary<string, string>> table = m_app.Table(Header.TableName);
            Dictionary<string, string> record = Header.Record(0);
            record["DocEntry"] = entry;
            if (!insert) table.RemoveAll(r => OfEntry(r, entry));
            table.Add(record);
            for (int i = 1; i < DataSources.DBDataSources.Count; i++)
            {
                DBDataSource lines = DataSources.DBDataSources.Item(i);
                List<Dictionary<string, string>> rows = m_app.Table(lines.TableName);
                rows.RemoveAll(r => OfEntry(r, entry));
                for (int j = 0; j < lines.Size; j++)
                {
                    Dictionary<string, string> line = lines.Record(j);
                    line["DocEntry"] = entry;
                    rows.Add(line);
                }
            }
        }

        private void Load(Dictionary<string, string> found)
        {
            string entry;
            found.TryGetValue("DocEntry", out entry);
            Header.SetRecords(new[] { found });
            for (int i = 1; i < DataSources.DBDataSources.Count; i++)
            {
                DBDataSource lines = DataSources.DBDataSources.Item(i);
                lines.SetRecords(m_app.Table(lines.TableName).Where(r => OfEntry(r, entry)));
            }
            foreach (Matrix matrix in Matrices) matrix.LoadFromDataSourceEx(false);
        }

        /// <summary>Menu 1283: removes the record shown and its lines.</summary>
        internal void Remove()
        {
            if (Header == null || m_mode == BoFormMode.fm_ADD_MODE || m_mode == BoFormMode.fm_FIND_MODE) return;
            string entry = Header.GetValue("DocEntry", 0);
            foreach (DBDataSource source in DataSources.DBDataSources.All)
                m_app.Table(source.TableName).RemoveAll(r => OfEntry(r, entry));
            Mode = BoFormMode.fm_ADD_MODE;
        }
    }

    public class Items
    {
        private readonly Form m_form;
        private readonly Dictionary<string, Item> m_items = new Dictionary<string, Item>();
        internal Items(Form form) { m_form = form; }

        internal void Add(Item item) { m_items[item.UID] = item; }
        internal IEnumerable<Item> All { get { return m_items.Values; } }

        /// <summary>An item the form did not declare is made as an edit text.</summary>
        public Item Item(object uid)
        {
            // The real client throws for an item the form does not have, so code that relies on
            // this stub making a missing item can pass here and fail against the client.
            string key = Convert.ToString(uid);
            Item item;
            if (!m_items.TryGetValue(key, out item)) m_items[key] = item = new Item(m_form, key);
            return item;
        }
    }

    public class Item
    {
        private readonly Form m_form;

        internal Item(Form form, string uid)
        {
            m_form = form; UID = uid; Type = BoFormItemTypes.it_EDIT; Enabled = true;
            Specific = new EditText(form, uid, null, null);
        }

        internal Item(Form form, XmlElement node)
        {
            m_form = form;
            UID = node.GetAttribute("uid");
            Type = (BoFormItemTypes)int.Parse(node.GetAttribute("type"));
            Enabled = node.GetAttribute("enabled") != "0";
            int size;
            if (int.TryParse(node.GetAttribute("width"), out size)) Width = size;
            if (int.TryParse(node.GetAttribute("height"), out size)) Height = size;
            XmlElement bind = node.SelectSingleNode("specific/databind") as XmlElement;
            switch (Type)
            {
                case BoFormItemTypes.it_EDIT:
                    Specific = new EditText(form, UID, bind == null ? null : bind.GetAttribute("table"), bind == null ? null : bind.GetAttribute("alias"));
                    break;
                case BoFormItemTypes.it_BUTTON: Specific = new Button(); break;
                case BoFormItemTypes.it_FOLDER:
                    Specific = new Folder(form, int.Parse(((XmlElement)node.SelectSingleNode("specific")).GetAttribute("pane")));
                    break;
                case BoFormItemTypes.it_MATRIX: Specific = new Matrix(form, node); break;
            }
        }

        public string UID { get; private set; }
        public BoFormItemTypes Type { get; private set; }
        public object Specific { get; private set; }
        public bool Enabled { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public void Click(BoCellClickType clickType = BoCellClickType.ct_Regular)
        {
            if (Type == BoFormItemTypes.it_BUTTON || Type == BoFormItemTypes.it_FOLDER) m_form.PressItem(UID);
            else m_form.ActiveItem = UID;
        }
    }

    /// <summary>An edit text; one bound to a table shows the field of the data source's current record.</summary>
    public class EditText
    {
        private readonly Form m_form;
        private readonly string m_uid, m_table, m_alias;
        private string m_value = "";

        internal EditText(Form form, string uid, string table, string alias)
        {
            m_form = form; m_uid = uid; m_table = table; m_alias = alias;
        }

        public virtual string Value
        {
            get
            {
                if (m_alias == null) return m_value;
                DBDataSource source = m_form.DataSources.DBDataSources.Item(m_table);
                return source.Size > source.Offset ? source.GetValue(m_alias, source.Offset) : "";
            }
            set
            {
                if (m_alias == null) { m_value = value; return; }
                DBDataSource source = m_form.DataSources.DBDataSources.Item(m_table);
                if (source.Size == 0) source.InsertRecord(0);
                source.SetValue(m_alias, source.Offset, value);
                if (m_form.Mode == BoFormMode.fm_OK_MODE) m_form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public string String { get { return Value; } set { Value = value; } }

        public virtual bool Active
        {
            get { return m_form.ActiveItem == m_uid; }
            set { if (value) m_form.ActiveItem = m_uid; }
        }
    }

    public class Button
    {
    }

    public class Folder
    {
        private readonly Form m_form;
        private readonly int m_pane;
        internal Folder(Form form, int pane) { m_form = form; m_pane = pane; }
        public void Select() { m_form.PaneLevel = m_pane; }
    }

    public class CellPosition
    {
        public int rowIndex { get; set; }
        public int ColumnIndex { get; set; }
    }

    public interface IMatrix
    {
        int RowCount { get; }
        Columns Columns { get; }
        object GetCellSpecific(object colUID, int row);
        CellPosition GetCellFocus();
        void SetCellFocus(int row, int columnIndex);
        void FlushToDataSource();
        void LoadFromDataSourceEx(bool keepFocus);
        void DeleteRow(int row);
    }

    /// <summary>A matrix keeps its lines as copies of the records of the table its columns bind to.</summary>
    public class Matrix : IMatrix
    {
        private readonly Form m_form;
        private readonly string m_uid;
        private readonly List<Dictionary<string, string>> m_rows = new List<Dictionary<string, string>>();

        internal Matrix(Form form, XmlElement node)
        {
            m_form = form;
            m_uid = node.GetAttribute("uid");
            Columns = new Columns();
            foreach (XmlElement column in node.SelectNodes("descendant::column"))
            {
                XmlElement bind = column.SelectSingleNode("databind") as XmlElement;
                Columns.Add(new Column(column.GetAttribute("uid"), column.GetAttribute("editable") != "0",
                    new DataBind(bind == null ? "" : bind.GetAttribute("table"), bind == null ? null : bind.GetAttribute("alias"))));
            }
        }

        public Columns Columns { get; private set; }
        public int RowCount { get { return m_rows.Count; } }

        private DBDataSource Source
        {
            get
            {
                Column bound = Columns.All.FirstOrDefault(c => c.DataBind.TableName != "");
                return bound == null ? null : m_form.DataSources.DBDataSources.Item(bound.DataBind.TableName);
            }
        }

        private string Field(object colUID)
        {
            Column column = Columns.Item(colUID);
            return column.DataBind.Alias ?? column.UID;
        }

        public object GetCellSpecific(object colUID, int row)
        {
            return new MatrixCell(this, Field(colUID), row, Columns.IndexOf(Columns.Item(colUID)));
        }

        internal string this[int row, string field]
        {
            get { string value; return m_rows[row - 1].TryGetValue(field, out value) ? value : ""; }
            set { m_rows[row - 1][field] = value; }
        }

        internal CellPosition Focus { get; set; }
        public CellPosition GetCellFocus() { return Focus; }

        public void SetCellFocus(int row, int columnIndex)
        {
            if (row < 1 || row > RowCount) throw new ArgumentOutOfRangeException("row");
            Focus = new CellPosition { rowIndex = row, ColumnIndex = columnIndex };
            m_form.ActiveItem = m_uid;
        }

        public void FlushToDataSource()
        {
            if (Source != null) Source.SetRecords(m_rows);
        }

        public void LoadFromDataSourceEx(bool keepFocus)
        {
            m_rows.Clear();
            DBDataSource source = Source;
            for (int i = 0; source != null && i < source.Size; i++) m_rows.Add(source.Record(i));
            if (Focus != null && Focus.rowIndex > RowCount) Focus = null;
        }

        public void DeleteRow(int row)
        {
            m_rows.RemoveAt(row - 1);
            Focus = null;
        }

        /// <summary>Reloads the line from the data source's current record.</summary>
        public void GetLineData(int row)
        {
            // Copies the data source's record at Offset into the line, the other way round from
            // the real GetLineData, which copies the line into the data source at its Offset; the
            // real SetLineData does what this does.
            m_rows[row - 1] = Source.Record(Source.Offset);
        }
    }

    public class MatrixCell : EditText
    {
        private readonly Matrix m_matrix;
        private readonly string m_field;
        private readonly int m_row, m_column;

        internal MatrixCell(Matrix matrix, string field, int row, int column) : base(null, null, null, null)
        {
            m_matrix = matrix; m_field = field; m_row = row; m_column = column;
        }

        public override string Value { get { return m_matrix[m_row, m_field]; } set { m_matrix[m_row, m_field] = value; } }

        public override bool Active
        {
            get { return m_matrix.Focus != null && m_matrix.Focus.rowIndex == m_row && m_matrix.Focus.ColumnIndex == m_column; }
            set { if (value) m_matrix.SetCellFocus(m_row, m_column); }
        }
    }

    public class Columns
    {
        private readonly List<Column> m_columns = new List<Column>();
        internal void Add(Column column) { m_columns.Add(column); }
        internal IEnumerable<Column> All { get { return m_columns; } }
        internal int IndexOf(Column column) { return m_columns.IndexOf(column); }
        public int Count { get { return m_columns.Count; } }

        public Column Item(object index)
        {
            if (index is int) return m_columns[(int)index];
            Column column = m_columns.FirstOrDefault(c => c.UID == Convert.ToString(index));
            if (column == null) throw new ArgumentException("Column - Invalid column: " + index);
            return column;
        }
    }

    public class Column
    {
        internal Column(string uid, bool editable, DataBind bind) { UID = uid; Editable = editable; DataBind = bind; }
        public string UID { get; private set; }
        public bool Editable { get; set; }
        public DataBind DataBind { get; private set; }
    }

    public class DataBind
    {
        internal DataBind(string table, string alias) { TableName = table; Alias = alias; }
        public string TableName { get; private set; }
        public string Alias { get; private set; }
    }

    public class DataSources
    {
        public DataSources() { DBDataSources = new DBDataSources(); }
        public DBDataSources DBDataSources { get; private set; }
    }

    public class DBDataSources
    {
        private readonly List<DBDataSource> m_sources = new List<DBDataSource>();
        internal void Add(DBDataSource source) { m_sources.Add(source); }
        internal IEnumerable<DBDataSource> All { get { return m_sources; } }
        public int Count { get { return m_sources.Count; } }

        public DBDataSource Item(object index)
        {
            if (index is int) return m_sources[(int)index];
            DBDataSource source = m_sources.FirstOrDefault(s => s.TableName == Convert.ToString(index));
            if (source == null) throw new ArgumentException("DBDataSource - Invalid table: " + index);
            return source;
        }
    }

    /// <summary>The records a form holds of one table; Query reads them all from the database.</summary>
    public class DBDataSource
    {
        private readonly Application m_app;
        private readonly List<Dictionary<string, string>> m_records = new List<Dictionary<string, string>>();

        internal DBDataSource(Application app, string table) { m_app = app; TableName = table; }

        public string TableName { get; private set; }
        public int Offset { get; set; }
        public int Size { get { return m_records.Count; } }

        internal Dictionary<string, string> Record(int row) { return new Dictionary<string, string>(m_records[row]); }

        internal void SetRecords(IEnumerable<Dictionary<string, string>> records)
        {
            List<Dictionary<string, string>> copies = records.Select(r => new Dictionary<string, string>(r)).ToList();
            m_records.Clear();
            m_records.AddRange(copies);
            Offset = 0;
        }

        public void Query() { SetRecords(m_app.Table(TableName)); }
        public void Clear() { m_records.Clear(); Offset = 0; }
        public void InsertRecord(int row) { m_records.Insert(Math.Min(row, m_records.Count), new Dictionary<string, string>()); }

        public string GetValue(object field, int row)
        {
            string value;
            return m_records[row].TryGetValue(Convert.ToString(field), out value) ? value : "";
        }

        public void SetValue(object field, int row, string value) { m_records[row][Convert.ToString(field)] = value; }
    }

    public interface EventFilters
    {
        EventFilter Add(BoEventTypes eventType);
        EventFilter Find(BoEventTypes eventType);
    }

    public class EventFiltersClass : EventFilters
    {
        private readonly Dictionary<BoEventTypes, EventFilter> m_filters = new Dictionary<BoEventTypes, EventFilter>();

        public EventFilter Add(BoEventTypes eventType)
        {
            EventFilter filter;
            if (!m_filters.TryGetValue(eventType, out filter)) m_filters[eventType] = filter = new EventFilter();
            return filter;
        }

        public EventFilter Find(BoEventTypes eventType)
        {
            EventFilter filter;
            return m_filters.TryGetValue(eventType, out filter) ? filter : null;
        }
    }

    /// <summary>One event type for the form types added (all forms when none is).</summary>
    public class EventFilter
    {
        private readonly List<string> m_formTypes = new List<string>();
        public void AddEx(string formType) { m_formTypes.Add(formType); }
        internal bool Passes(string formType) { return m_formTypes.Count == 0 || m_formTypes.Contains(formType); }
    }

    public class ItemEvent
    {
        internal ItemEvent(Form form, BoEventTypes type, string itemUID, bool before)
        {
            FormUID = form.UniqueID; FormTypeEx = form.TypeEx; EventType = type; ItemUID = itemUID; BeforeAction = before;
            ColUID = "";
        }

        internal ItemEvent After()
        {
            ItemEvent after = (ItemEvent)MemberwiseClone();
            after.BeforeAction = false;
            return after;
        }

        public string FormUID { get; private set; }
        public string FormTypeEx { get; private set; }
        public BoEventTypes EventType { get; private set; }
        public bool BeforeAction { get; private set; }
        public string ItemUID { get; private set; }
        public string ColUID { get; internal set; }
        public int Row { get; internal set; }
        public int CharPressed { get; internal set; }
        public bool ItemChanged { get; internal set; }
    }

    public class MenuEvent
    {
        public string MenuUID { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class ContextMenuInfo
    {
        public string FormUID { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; }
        public int Row { get; internal set; }
        public bool BeforeAction { get; internal set; }
    }

    public class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public string ObjectKey { get; internal set; }
    }

    public enum BoEventTypes
    {
        et_ITEM_PRESSED = 1, et_KEY_DOWN, et_GOT_FOCUS, et_LOST_FOCUS, et_COMBO_SELECT, et_CLICK, et_DOUBLE_CLICK,
        et_MATRIX_LINK_PRESSED, et_MATRIX_COLLAPSE_PRESSED, et_VALIDATE, et_MATRIX_LOAD, et_DATASOURCE_LOAD,
        et_FORM_LOAD, et_FORM_UNLOAD, et_FORM_ACTIVATE, et_FORM_DEACTIVATE, et_FORM_CLOSE, et_FORM_RESIZE,
        et_FORM_KEY_DOWN, et_FORM_MENU_HILIGHT, et_PRINT, et_PRINT_DATA, et_EDIT_REPORT, et_CHOOSE_FROM_LIST,
        et_RIGHT_CLICK, et_MENU_CLICK, et_FORM_DATA_ADD, et_FORM_DATA_UPDATE, et_FORM_DATA_DELETE,
        et_FORM_DATA_LOAD, et_PICKER_CLICKED, et_GRID_SORT,
        et_FORMAT_SEARCH_COMPLETED = 59,
    }

    public enum BoFormMode { fm_FIND_MODE, fm_OK_MODE, fm_UPDATE_MODE, fm_ADD_MODE }

    public enum BoFormItemTypes { it_BUTTON = 4, it_EDIT = 16, it_FOLDER = 99, it_MATRIX = 127 }

    public enum BoMessageTime { bmt_Short, bmt_Long }

    public enum BoCellClickType { ct_Regular }

    public enum BoLanguages { ln_English = 1, ln_German, ln_French, ln_Chinese }
}
