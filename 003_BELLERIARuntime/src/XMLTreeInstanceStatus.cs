
/*
 * Pairs a tree instance id with its TreeInstanceState as a read-only record, with both values
 * fixed at construction.
 */
namespace BELLERIA.Runtime
{
    /// <summary>
    /// The serialize state of FD.Runtime.XMLTreeInstance
    /// </summary>
    public class XMLTreeInstanceStatus
    {
        private string strId;
        public string Id
        {
            get { return this.strId; }
        }

        private TreeInstanceState _status;
        public TreeInstanceState Status
        {
            get { return this._status; }
        }

        /// <summary>
        /// Neither argument is checked, so a null id is stored and returned unchanged.
        /// </summary>
        public XMLTreeInstanceStatus(string id, TreeInstanceState status)
        {
            this.strId = id;
            this._status = status;
        }
    }
}
