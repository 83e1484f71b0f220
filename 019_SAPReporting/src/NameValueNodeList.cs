/*
 * A serializable list of NameValueNode items, wrapping CollectionBase's untyped storage with typed
 * methods.
 */
using System;
using System.Collections;

namespace SAP.Reporting
{
    [Serializable()]
    public class NameValueNodeList : CollectionBase
    {
        public int Add(NameValueNode node)
        {
            // Returns the new zero-based index; InnerList skips the insert hooks that List would
            // run.
            return InnerList.Add(node);
        }

        public bool Contains(NameValueNode node)
        {
            return List.Contains(node);
        }

        public void Remove(NameValueNode node)
        {
            List.Remove(node);
        }

        public NameValueNode this[int index]
        {
            get { return (NameValueNode)List[index]; }
            set { List[index] = value; }
        }
    }
}
