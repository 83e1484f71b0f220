/*
 * Gathers the settings for a new document: a universe CUID, a title, the run and drill flags,
 * result object names and filter name/value pairs. When perform is called, the request hands
 * itself to the SearchService it was built with and returns that service's CreateDocument string.
 */
using System;
using System.Collections;
namespace BusinessObjects.Enterprise.Search
{
	
	
	public class CreateDocumentRequest
	{
        /// <summary>
        /// Defaults are empty strings and false, so an unset property returns an empty string or
        /// false rather than null.
        /// </summary>
        private string m_cuid = "";
        private string m_title = "";
        private bool m_bAutoRun = false;
        private bool m_bAutoDrill = false;

        private SearchService m_service;
		internal System.Collections.ArrayList m_resultObjects = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		/// <summary>
		/// Filter names and their value arrays live in two parallel lists; addFilter appends to
		/// both, so entry i of one belongs to entry i of the other.
		/// </summary>
		internal System.Collections.ArrayList m_filterObjects = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		internal System.Collections.ArrayList m_filterValuesObjects = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		
		/// <summary>
		/// Internal, so only code in this assembly creates requests; a null service makes perform
		/// throw NullReferenceException.
		/// </summary>
		internal CreateDocumentRequest(SearchService service)
		{
			m_service = service;
		}
		
		public virtual void  addResultObjectName(System.String name)
		{
            m_resultObjects.Add(name);
		}
		
		public virtual void  addFilter(System.String objectName, System.String[] values)
		{
			m_filterObjects.Add(objectName);
			m_filterValuesObjects.Add(values);
		}
		
		public virtual System.String perform()
		{
			return m_service.CreateDocument(this);
		}
		
        public virtual System.String UniverseCUID
        {
            get
            {
                return m_cuid;
            }
            set
            {
                m_cuid = value;
            }
        }

        public virtual System.String Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
            }
        }

        public virtual bool AutoRun
        {
            get
            {
                return m_bAutoRun;
            }
            set
            {
                m_bAutoRun = value;
            }
        }

        public virtual bool AutoDrill
        {
            get
            {
                return m_bAutoDrill;
            }
            set
            {
                m_bAutoDrill = value;
            }
        }
    }
}
