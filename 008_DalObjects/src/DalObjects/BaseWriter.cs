namespace DalObjects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Xml;

	using garlaVik.EVRALIX.FenreTec;

	[System.Runtime.InteropServices.ComVisible(true)]
	public class BaseWriter {
		protected bool m_fJoined = false;
		protected TransactionLevel m_transactionLevel;
		protected bool m_fOverwrite = false;
		protected Dimension m_dim;
		protected bool m_fErrorAsXml = true;
		protected XmlDocument m_xmlDoc = new XmlDocument();
		protected string m_strUser = "";
		protected string m_strDim = "";
		protected string m_strGlobalConstraint = "";
		protected StringCollection m_scLog = new StringCollection();
		protected StringCollection m_scErrors = new StringCollection();

        public BaseWriter()
        {
		}

        /// <summary>
        /// Performs initialization for BaseWriter.
        /// </summary>
        /// <param name="mos">garlaVik MetaObjectStore.</param>
        /// <param name="src">XML snippet to set properties.</param>
        public BaseWriter(IIXMetaObjectStore mos, TextReader src) {
		    Init(mos, src);
        }
		/// <summary>
		/// Reads settings from the root element's attributes; a missing attribute becomes "" or
		/// false. A dimension that fails to attach is added to the error list rather than thrown,
		/// so callers should check GetErrors() before Execute().
		/// </summary>
		public void Init(IIXMetaObjectStore mos, TextReader src) {
		    m_xmlDoc.Load(src);
		    XmlAttributeCollection attrs = m_xmlDoc.DocumentElement.Attributes;
		    m_strUser = attrs["user"] != null ? attrs["user"].Value : "";
		    m_strDim = attrs["dimpath"] != null ? attrs["dimpath"].Value : "";
		    m_strGlobalConstraint = attrs["GlobalConstraint"] != null ? attrs["GlobalConstraint"].Value : "";
		    // Only the exact value "1" turns joining on; values such as "true" leave it false.
		    m_fJoined = attrs["join"] != null && attrs["join"].Value.Equals("1");
		    if (attrs["transaction"] != null) {
		        // A non-numeric value throws FormatException; numbers other than 1 and 2 leave
		        // m_transactionLevel as it was.
		        switch (Convert.ToInt32(attrs["transaction"].Value)) {
		            case 1: m_transactionLevel = TransactionLevel.PerRecord; break;
		            case 2: m_transactionLevel = TransactionLevel.WholeSet; break;
		        }
		    }
            m_dim = new Dimension(mos);
            if (!m_dim.Attach(m_strDim)) m_scErrors.Add(DalConstants.TermFormat("INVALID_DIMENSION", m_strDim));
		}
		/// <summary>
		/// Wraps the XML text in a reader and hands it to the TextReader overload.
		/// </summary>
		public void Init(CIXMetaObjectStore mos, string str) {
		    StringReader src = new StringReader(str);
		    Init(mos, src);
		}

		private string[] LogArray {
            get {
                string[] items = new string[m_scLog.Count];
                m_scLog.CopyTo(items, 0);
				return items;
			}
		}
		/// <summary>
		/// Returns list with progress messages.
		/// </summary>
		/// <param name="separator">Separator.</param>
		/// <returns>String.</returns>
		public string GetLog(string separator) {
			return string.Join(separator, LogArray);
		}
		/// <summary>
		/// Returns list with progress messages.
		/// </summary>
		/// <returns>String.</returns>
		public string GetLog() {
			// "<br>" makes the messages show on separate lines when rendered as HTML.
			return GetLog("<br>");
		}
        private string[] ErrorArray {
            get {
                string[] items = new string[m_scErrors.Count];
                m_scErrors.CopyTo(items, 0);
                return items;
            }
        }
		/// <summary>
		/// Returns list with error messages.
		/// </summary>
		/// <param name="separator">Separator.</param>
		/// <returns>String.</returns>
		public string GetErrors(string separator) {
			return string.Join(separator, ErrorArray);
		}
		/// <summary>
		/// Returns list with error messages.
		/// </summary>
		/// <returns>String.</returns>
		public string GetErrors() {
            return GetErrors("<br>");
        }

		/// <summary>
		/// Returns a connect string user used to connect to the database.
		/// </summary>
		public string User {
			get {return m_strUser;}
		}
		/// <summary>
		/// Returns the full path of the database accessed.
		/// </summary>
		public string Database {
			// Requires Init() to have run, since m_dim is only set there.
			get {return m_dim.TableRef.DatabaseRef.IX_Path;}
		}
		/// <summary>
		/// Returns the full dimension path accessed.
		/// </summary>
		public string Dimension {
			get {return m_strDim;}
		}

		/// <summary>
		/// Override to perform work of object.
		/// </summary>
		/// <returns>int = error code.</returns>
		public virtual int Execute() {return 0;}

		/// <summary>
		/// Returns the list of items as string of items separated by commas.
		/// </summary>
		/// <param name="coll">Collection with items.</param>
		/// <param name="fString">If true, string items.</param>
		/// <returns>String with items separated by commas.</returns>
		protected string ListItems(ICollection coll) {return ListItems(coll, false);}
		/// <summary>
		/// Items are joined with bare commas and no spaces, e.g. {1, 2, 3} gives "1,2,3"; an empty
		/// collection gives "". With fString each item passes through Executor.MakeSqlString first.
		/// </summary>
		protected string ListItems(ICollection coll, bool fString) {
			string s = "";
			int c = 0;
			foreach (object o in coll) {
				if (c++ > 0) {s += ",";}
				if (fString) {
					s += Executor.MakeSqlString(o.ToString());
				}
				else {
					s += o;
				}
			}
			return s;
		}

		/// <summary>
		/// If true, overwrite existing values in a predefined record. Used in migration.
		/// </summary>
		public bool Overwrite {
			get { return m_fOverwrite; }
			set { m_fOverwrite = value; }
		}
		/// <summary>
		/// If true, any error to be passed back as XML.
		/// </summary>
		public bool ErrorAsXml {
			get { return m_fErrorAsXml; }
			set { m_fErrorAsXml = value; }
		}
        /// <summary>
        /// Returns XML string containing errors.
        /// </summary>
        public string ErrorXml {
            get {
                XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("error"));
				foreach (string s in m_scErrors) {
                    XmlElement old = doc.CreateElement("row");
					// Each error is first parsed as markup so nested elements are kept; text that
					// is not well-formed XML is stored as escaped text instead.
					try {
						old.InnerXml = s;
					}
					catch(Exception ex) {
						Console.WriteLine(ex.ToString());
						old.InnerText = s;
					}
                    doc.DocumentElement.AppendChild(old);
                }
                return doc.OuterXml;
            }
        }
		/// <summary>
		/// Opens database dimension specified in Init() function.
		/// </summary>
		/// <returns>Query allowing to execute SQL statements.</returns>
		public Executor GetExecutor() {
			// Requires Init() to have run, since m_dim is only set there.
			Executor qry = new Executor(m_dim.TableRef.DatabaseRef);
			qry.ErrorAsXml = m_fErrorAsXml;
			// Check if database connect string is predefined and pass it to query.
			if (this.m_xmlDoc.DocumentElement.HasAttribute(DalConstants.AttrConnectString))
				qry.ConnectString = this.m_xmlDoc.DocumentElement.GetAttribute(DalConstants.AttrConnectString);
			// Only the exact value "1" sets ForceCustomConnect.
			if (this.m_xmlDoc.DocumentElement.HasAttribute(DalConstants.AttrForceCustomConnect))
				qry.ForceCustomConnect = this.m_xmlDoc.DocumentElement.GetAttribute(DalConstants.AttrForceCustomConnect).Equals("1");
			// Both connection overrides from the root element are assigned before this call, so
			// they are in place when the connection opens.
			qry.Open();
			return qry;
		}
		public string GlobalConstraint {get {return m_strGlobalConstraint;}}
	}
}
