// Stand-in for the ERP client's UI interface (SAPbouiCOM), which can't be had here: only the members
// this program calls. There is no client: a host (the example or a test) creates an Application and
// sets it as Application.Running; SboGuiApi connects to that one. A menu opens a form whose items
// are made as they are asked for; an edit text keeps its value and a click is recorded on its form.
using System;
using System.Collections.Generic;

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

        public void Connect(string connectionString)
        {
            if (Application.Running == null) throw new InvalidOperationException("No ERP client is running");
            m_app = Application.Running;
        }

        public Application GetApplication(int index) { return m_app; }
    }

    public class Application
    {
        public static Application Running { get; set; }

        public Application(string userName, string password)
        {
            Company = new Company(userName, password);
            Forms = new Forms();
            Menus = new Menus(this);
        }

        public Company Company { get; private set; }
        public Forms Forms { get; private set; }
        public Menus Menus { get; private set; }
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
        internal Menus(Application app) { m_app = app; }
        public MenuItem Item(object id) { return new MenuItem(m_app, Convert.ToString(id)); }
    }

    public class MenuItem
    {
        private readonly Application m_app;
        internal MenuItem(Application app, string uid) { m_app = app; UID = uid; }
        public string UID { get; private set; }

        /// <summary>Opens the menu's form and makes it the active one.</summary>
        public void Activate()
        {
            Form form = new Form(UID);
            m_app.Forms.Add(form);
        }
    }

    public class Forms
    {
        private readonly List<Form> m_forms = new List<Form>();
        internal void Add(Form form) { m_forms.Add(form); }
        public Form ActiveForm { get { return m_forms.Count == 0 ? null : m_forms[m_forms.Count - 1]; } }
        public int Count { get { return m_forms.Count; } }
    }

    public class Form
    {
        internal Form(string typeEx) { TypeEx = typeEx; Items = new Items(this); Clicked = new List<string>(); }
        public string TypeEx { get; private set; }
        public Items Items { get; private set; }
        /// <summary>The items clicked, in order.</summary>
        public List<string> Clicked { get; private set; }
    }

    public class Items
    {
        private readonly Form m_form;
        private readonly Dictionary<string, Item> m_items = new Dictionary<string, Item>();
        internal Items(Form form) { m_form = form; }

        public Item Item(object uid)
        {
            string key = Convert.ToString(uid);
            Item item;
            if (!m_items.TryGetValue(key, out item)) m_items[key] = item = new Item(m_form, key);
            return item;
        }
    }

    public class Item
    {
        private readonly Form m_form;
        internal Item(Form form, string uid) { m_form = form; UID = uid; Specific = new EditText(); }
        public string UID { get; private set; }
        public object Specific { get; private set; }
        public void Click() { m_form.Clicked.Add(UID); }
    }

    public class EditText
    {
        public string Value { get; set; }
    }
}
