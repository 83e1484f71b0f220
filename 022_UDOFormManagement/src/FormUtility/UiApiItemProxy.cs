using SAPbouiCOM;

namespace UDOFormManagement.FormUtility
{
    /// <summary>
    /// An item of a form by its uid. The client's item is looked up on each use, so a proxy can be
    /// made from the SRF before the form is loaded and stays valid when the form is reused.
    /// </summary>
    public class UiApiItemProxy
    {
        private UserDefinedFormBase m_ParentForm;
        private string m_UID;

        internal UiApiItemProxy(UserDefinedFormBase form, string uid)
        {
            m_ParentForm = form;
            m_UID = uid;
        }

        public string UID
        {
            get { return m_UID; }
        }

        public UserDefinedFormBase ParentForm
        {
            get { return m_ParentForm; }
        }

        public Item ItemImp
        {
            get { return m_ParentForm.FormImp.Items.Item(m_UID); }
        }

        public object ItemSpecific
        {
            get { return ItemImp.Specific; }
        }

        public BoFormItemTypes Type
        {
            get { return ItemImp.Type; }
        }
    }

    /// <summary>
    /// A data source of a form by its table name, looked up on each use like UiApiItemProxy.
    /// </summary>
    internal class UIApiDataSourceProxy
    {
        private string m_TableName;

        internal UIApiDataSourceProxy(string tableName)
        {
            m_TableName = tableName;
        }

        internal DBDataSource GetDataSource(Form form)
        {
            return form.DataSources.DBDataSources.Item(m_TableName);
        }
    }
}
