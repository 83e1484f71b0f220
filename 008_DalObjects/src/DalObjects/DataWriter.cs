/*
 * Applies a change script held in the base class's XML document (m_xmlDoc) to one dimension's
 * tables, through an Executor that builds and runs the SQL. Execute walks the root's children in
 * order. "default", "preset" and "hide" steps set up shared state, and every other step names a
 * record whose child elements insert, delete or update it. In joined mode, rows in lookup
 * dimensions are written or removed first; lookup inserts that reuse the new record's id are
 * queued and run after the main insert. After the loop, budget dimensions get summary rows written
 * to partner tables. Errors gathered in m_scErrors decide the 1/0 result and whether a whole-set
 * transaction commits or rolls back.
 */
using System;
using System.Xml;
using System.Data;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects {

	/// <summary>
	/// COM-exposed writer whose state lives across one Execute call. Inserted ids are also kept for
	/// ResultXml and LastId afterwards.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("4F68C76D-DF82-4753-8F10-C312302238B7")]
	public class DataWriter : BaseWriter {

		private	StringCollection	m_postExecute	= new StringCollection();
		/// <summary>
		/// Value returned by exec.Insert for the latest insert into a dimension with an id
		/// attribute. It stays null until such an insert happens.
		/// </summary>
		private object					m_objLastInsert = null;

		/// <summary>
		/// Accumulates &lt;update name new old&gt; elements under a "changes" root, mapping a
		/// step's Id to the id actually inserted. The root is created on first Execute, so later
		/// calls append to the same document.
		/// </summary>
		private XmlDocument				m_resDoc		= new XmlDocument();

		protected	bool				m_fValidate		= false;
		/// <summary>
		/// When set, an update that reports zero affected rows is turned into an insert of the
		/// record's key values plus the updated column.
		/// </summary>
		protected	bool				m_fAutoInsert	= false;
		/// <summary>
		/// Names taken from "hide" steps; Execute only appends to it.
		/// </summary>
		protected	StringCollection	m_hideList		= new StringCollection();

		public DataWriter() {
		}

		public DataWriter(IIXMetaObjectStore mos, TextReader src) : base(mos, src) { }

		public object LastId {
			get { return m_objLastInsert; }
		}

		/// <summary>
		/// Returns 1 when no error was recorded, otherwise 0. The executor is closed on both paths.
		/// </summary>
		public override int Execute() {
			ValueList			values, oldValues, newValues;
			string				sId, sBase, resSQL;
			string				method, column, logText;
			Executor			exec;
			XmlElement			resultNode;
			Column				lastCol;
			Attribute			atr;
			// Keys of account/subaccount/year/budget/currency combinations already copied into the
			// temp table, so each fiscal year is selected once.
			Hashtable			htUniquePeriod = new Hashtable();
			// Zero means the temp table does not exist yet. The first Solomon step sets it from
			// GLSetup.NbrPer and creates the table.
			int					nMonths = 0;

			if(m_dim == null)		m_scErrors.Add(DalConstants.TermFormat("INVALID_DIMENSION0"));
			// Errors already present, such as a missing dimension, stop before any connection
			// work.
			if(m_scErrors.Count > 0) return 0;

			if(m_resDoc.DocumentElement == null)
				m_resDoc.AppendChild(m_resDoc.CreateElement("changes"));

			exec = GetExecutor();
			// WholeSet wraps the entire script in one transaction that is finished at the end of
			// the method.
			if(m_transactionLevel == TransactionLevel.WholeSet) exec.StartTransaction();

			// Base values stay empty until a "default" step replaces them. Each record step starts
			// from a copy of this list.
			values = new ValueList( );

			foreach(XmlNode stepNode in m_xmlDoc.DocumentElement.ChildNodes) {

				if(stepNode.Name.Equals("default")) {
					values = new ValueList(m_dim, stepNode.Attributes);
				} else if(stepNode.Name.Equals("preset")) {
					values.SetValue(stepNode.Attributes["name"].Value, stepNode.Attributes["value"].Value, (ColType)Convert.ToInt32(stepNode.Attributes["type"].Value));
				} else if(stepNode.Name.Equals("hide")) {
					m_hideList.Add(stepNode.Attributes["name"].Value);
				} else {

					bool  fContinue = true;
					sId = "";
					// oldValues is the defaults plus this step's attributes and identifies the
					// existing row. The Id attribute goes into sId instead.
					oldValues = new ValueList(values);
					foreach(XmlAttribute attr1 in stepNode.Attributes) {
						atr = m_dim.FindAttribute(attr1.Name);

						if(attr1.Name.Equals("Id")) {
							sId = attr1.Value;
							atr = m_dim.IdAttribute;
						} else if(atr == null) {
							m_scErrors.Add("Invalid attribute " + attr1.Name);
							fContinue = false;
						} else {
							// Stored values are padded to the column's declared width. A positive
							// length pads right and a negative one pads left to its absolute
							// value. For example, "AB" becomes "AB    " at length 6 and "    AB"
							// at -6; a length of 0 leaves it unchanged.
							int lLen = exec.GetColumnLength(atr.LookupCol != null ? atr.LookupCol : atr.ColumnRef);
							oldValues.SetValue(atr, lLen>0 ? attr1.Value.PadRight(lLen) : lLen<0 ? attr1.Value.PadLeft(-lLen) : attr1.Value);
						}
					}
					// An unknown attribute abandons all remaining steps, not just this one; the
					// recorded error makes Execute roll back and return 0.
					if(!fContinue) break;

					// newValues starts as the defaults. An insert is pending whenever it holds
					// more entries than values, which the check after each operation relies on.
					newValues = new ValueList(values);

					// The year is the first four characters of PeriodId. The summed query drops
					// PeriodId and filters on FiscYr, so the whole year's lines for this
					// combination are copied.
					if(m_dim.IsSolomonBudget) {
						string year = ((string)oldValues["PeriodId"]).Substring(0, 4);
						string tstamp = oldValues["AccountId"]+"\t"+oldValues["SubAccountId"]+"\t"+year+"\t"+oldValues["BudgetId"]+"\t"+oldValues["CurrId"];
						if(!htUniquePeriod.Contains(tstamp)) {
							ValueList vlSum = new ValueList(oldValues);
							vlSum.SetValue("FiscYr", year, ColType.ctString);
							vlSum.RemoveValue("PeriodId");

							string stmtS = "SELECT AccountId,SubAccountId,PeriodId,BudgetId,CurrId,BUD_PtdBal as PtdBal,convert(BIGINT,tstamp) as tstamp\n";
							string stmtI = "INTO #ixTmpBudgetLine\n";
							string stmtF = "FROM "+DalConstants.IXTablesPrefix+"ixvBudFact\nWHERE " + vlSum.SQLCondition(exec.Custom);
							// The first pass creates #ixTmpBudgetLine with SELECT INTO and makes
							// its converted tstamp column nullable. Later passes append with
							// INSERT INTO ... SELECT.
							if(nMonths == 0) {
								nMonths = Convert.ToInt32(exec.ExecuteObject("SELECT NbrPer FROM "+DalConstants.PartnerTablesPrefix+"GLSetup"));
								exec.ExecuteNonQuery(stmtS+stmtI+stmtF);
                                exec.ExecuteNonQuery("ALTER TABLE #ixTmpBudgetLine\n  ALTER COLUMN tstamp BIGINT NULL");
							} else {
								exec.ExecuteNonQuery("INSERT "+stmtI+stmtS+stmtF);
							}
							htUniquePeriod.Add(tstamp, null);
						}
					}
					foreach(XmlElement valueNode2 in stepNode.ChildNodes) {
						Dimension	dim = null;
						Attribute	atr1 = null;
						string		result = null;
						switch(valueNode2.Name) {
							case "insert":
								// In joined mode, sibling "update" elements are folded into the
								// insert as name=new attributes and removed, so the new row is
								// written in one statement.
								if(m_fJoined) {
									foreach(XmlElement updNode in stepNode.SelectNodes("update")) {
										valueNode2.SetAttribute(updNode.GetAttribute("name"), updNode.GetAttribute("new"));
										stepNode.RemoveChild(updNode);
									}
								}
								XmlAttributeCollection attrs = valueNode2.Attributes;
								// May remove lookup attributes from attrs and append foreign key
								// attributes holding ids of newly inserted lookup rows.
								if(m_fJoined) InsertForeignEntries(exec, ref attrs);
								newValues = new ValueList(m_dim, attrs);
								break;
							case "delete":
								// In joined mode, DeleteForeignEntries removes lookup rows first
								// and returns the "=id" or "IN (...)" suffix for the id column.
								// Each attribute on the delete element adds an equality condition,
								// except lookup attributes in joined mode.
								string cmdStr = "DELETE FROM "+m_dim.PrefixedTableName+" WHERE "+(m_fJoined ? m_dim.IdAttribute.ColumnName+DeleteForeignEntries(exec, sId) : oldValues.SQLSpecification(m_dim, sId));
								foreach(XmlAttribute attr2 in valueNode2.Attributes) {
									atr1 = m_dim.FindAttribute(attr2.Name);
									if(atr1 == null) {
										m_scErrors.Add("Invalid attribute " + attr2.Name);
										cmdStr = null;
										break;
									}
									if(!(m_fJoined && (object)atr1.LookupRef != null)) cmdStr += " AND "+atr1.ColumnName+"="+Executor.MakeSqlString(attr2.Value);
								}
								if(cmdStr == null) break;
								result = exec.ExecuteToString(cmdStr);
								m_scLog.Add("DELETE "+m_dim.PrefixedTableName+"."+sId+" - "+result);
								// A result that starts with "<" is the executor's error XML; this
								// convention is used for every ExecuteToString call here.
								if(result.StartsWith("<")) m_scErrors.Add(result);
								break;
							case "update":
								// The attribute name is the single child's element name, or else
								// the "name" attribute.
								if(valueNode2.ChildNodes.Count == 1)
									method = valueNode2.FirstChild.Name;
								else
									method = valueNode2.GetAttribute("name");

								column = method;
								bool fResolve = false;
								atr1 = m_dim.FindAttribute(column);
								// A joined lookup attribute is updated in the lookup dimension's
								// column. Remote attributes also need their foreign key resolved
								// for this record.
								if(m_fJoined && (object)atr1 != null && (object)atr1.LookupRef != null) {
									if(atr1.Type == EIXAttrType.Remote) fResolve = true;
									dim = atr1.LookupRef;
									atr1 = atr1.LookupAttr;
								} else dim = m_dim;

								if(atr1 == null) {
									m_scErrors.Add("Invalid attribute " + column);
									break;
								}

								string colName = atr1.ColumnName;
								string oldValueS = valueNode2.HasAttribute("old") ? Executor.MakeSqlString(valueNode2.GetAttribute("old")) : null;

								// Without a "new" attribute or a single child, the column is set
								// to the string "NULL".
								object v = "NULL";

								if(valueNode2.HasAttribute("new")) v = valueNode2.GetAttribute("new");
								else if(valueNode2.ChildNodes.Count == 1) {
									if(atr1.ColumnType == ColType.ctBinary) v = GetBinary(valueNode2.FirstChild);
									else v = valueNode2.FirstChild.InnerXml;
								}

								// Reads this record's foreign key and the current remote value. If
								// a key exists, the remote row is updated unless the value is
								// unchanged. Otherwise a remote row is inserted, and the update
								// below is redirected to store its id in the local foreign key
								// column.
								if(fResolve) {
									string fkeyCol = m_dim.FindAttribute(column).ColumnName;
									string cmd = exec.MakeJoin("b."+fkeyCol+","+ "r." + colName, m_dim.OwnerPrefix, m_dim.BaseTableName + " b", dim.BaseTableName + " r", "b."+fkeyCol+"="+"r."+dim.IdAttribute.ColumnName, m_dim.IdAttribute.ColumnName+"="+exec.ParamName(0));

									IDataReader rd = exec.Execute(cmd, sId);
									if(rd.Read() && !rd.IsDBNull(0)) {
										object fkeyVal = rd.GetValue(0);
										object remoteVal = rd.GetValue(1);
										rd.Close();

										if(exec.IsEqual(v, remoteVal, atr1.ColumnType)) break;
										
										cmd = "UPDATE "+dim.PrefixedTableName+" SET "+colName+"="+exec.ParamName(0)+" WHERE "+oldValues.SQLSpecification(dim, fkeyVal.ToString());
										result = exec.ExecuteToString(cmd, v);

										if(result.StartsWith("<")) m_scErrors.Add(result);
										else m_scLog.Add(cmd+" - "+result);
										break;
									} else {
										rd.Close();

										//Insert the remote record
										ValueList remoteValues = new ValueList();
										string strGuid = exec.Custom.IsSybase() ? dim.IdAttribute.ColumnRef.Default.Trim() : dim.IdAttribute.ColumnRef.Default;
										// An empty id default becomes the "@GUID@" marker. On
										// Sybase the default is trimmed first.
										remoteValues.SetValue(dim.IdAttribute, strGuid == "" ? "@GUID@" : strGuid);
										remoteValues.SetValue(colName, v, atr1.ColumnType);

										try {
											Validate(dim, ref remoteValues);
											lastCol = dim.IdAttribute.ColumnRef;
											v = exec.Insert(dim, lastCol.IX_Name, lastCol.Type, remoteValues);
											m_scLog.Add(cmd +" -> "+ v);
										} catch(Exception e) {
											m_scErrors.Add(exec.ExceptionXml(e));
											break;
										}

										//Set the id value pair to the foreign key value in the local table
										atr1 = m_dim.FindAttribute(column);
										colName = atr1.ColumnName;
										dim = m_dim;
									}
								}

								result = "";
								int nLines = 0;
								IFSFactType ft = dim.IFSFact;
								// Without an Id the record is found by oldValues alone. More than
								// one match deletes them all and treats the record as new, and no
								// match copies the key values into newValues for insertion. Budget
								// facts with an owner prefix skip this.
								if(sId == "") {
									if(ft != IFSFactType.Budget || m_dim.OwnerPrefix.Length == 0) {
										try {
											nLines = exec.CountRecords(m_dim.OwnerPrefix, dim.BaseTableName, oldValues);
											if(oldValues.Count > 0) {
												if(nLines > 1) {
													result = exec.DeleteRecords(m_dim.OwnerPrefix, dim.BaseTableName, oldValues);
													m_scLog.Add("Deleting former records (" + oldValues.SQLCondition(new DBCustom(dim.Provider, dim.MetaPartner)) +") " + result);
													nLines = 0;
												}
												if(nLines == 0) {
													newValues.Copy(oldValues);
													Validate(dim, ref newValues);
												} else {
													ValueList vl = new ValueList(oldValues);
													Validate(dim, ref vl);
												}
											}
										} catch(Exception e) {
											m_scErrors.Add(exec.ExceptionXml(e));
											break;
										}
									}
								}

								// A pending insert takes the column value directly instead of
								// issuing an UPDATE.
								if(newValues.Count > values.Count && nLines == 0) {
									//This is a new record, should be inserted
									newValues.SetValue(colName, v, atr1.ColumnType);
								} else {
									switch(dim.IFSFact) {
										case IFSFactType.Budget:
											exec.IFSUpdate(oldValues, colName, v, false);
											break;
										case IFSFactType.CusInvoice:
											exec.IFSUpdate(oldValues, colName, v, true);
											break;
										default:
											sBase = colName + "=" + exec.ParamName(0);
											// ER facts also stamp sotrDate, unless it is one of
											// the key values.
											if(dim.IsERFact && !oldValues.ContainsKey("sotrDate"))
												sBase += ",sotrDate=getdate()";

											resSQL = "UPDATE " + dim.PrefixedTableName + " SET " + sBase + " WHERE " + (sId.Equals("") ? oldValues.SQLCondition(exec.Custom) : oldValues.SQLSpecification(dim, sId));

											logText = "UPDATE "+ dim.IX_Name +"."+ colName +"."+ sId +" ("+ v.ToString();
											// With overwrite, or without an "old" value, the row
											// is updated regardless of its current content.
											// Otherwise the former value is added as a condition,
											// so a changed row matches nothing.
											if(m_fOverwrite || oldValueS==null) {
												logText += ", "+DalConstants.TermFormat("IGNORED_FORMER")+") - ";
											} else {
												// Oracle strings of 4000+ characters are compared
												// with dbms_lob position and length. An old value of
												// '' maps to IS NULL, because Oracle stores empty
												// strings as NULL.
												if(exec.Custom.IsOracle() && atr1.ColumnType == ColType.ctString && atr1.ColumnRef.Length >= 4000) {
													if(oldValueS == "''") {
														resSQL += " AND " + colName + " IS NULL";
													} else {
														resSQL += " AND dbms_lob.instr(" + colName + "," + oldValueS + ")=1 AND dbms_lob.getlength(" + colName + ")=length(" + oldValueS + ")";
													}
												} else {
													resSQL += " AND " + colName + "=" + oldValueS;
												}
												logText += ", "+DalConstants.TermFormat("FORMER_VALUE")+": "+oldValueS+") - ";
											}

											result = exec.ExecuteToString(resSQL, v);
											m_scLog.Add(logText + result);
											break;
									}
								}

								if(result.Length > 0) {
									if(result.StartsWith("<")) m_scErrors.Add(result);
									else if(exec.LastUpdated == 0 && m_fAutoInsert) {
										newValues = new ValueList(oldValues);
										newValues.SetValue(colName, v, atr1.ColumnType);
									}
								}
								break;
							default:
								m_scErrors.Add(DalConstants.TermFormat("UNKNOWN_OPERATION", valueNode2.Name));
								break;
						}

						// Inserts the pending record. With an id attribute, it records old/new ids
						// and runs queued lookup inserts with @ID@ replaced, quoted when the id is
						// a string.
						if(newValues.Count > values.Count) {
							try {
								Validate(m_dim, ref newValues);

								if(m_dim.IdAttribute == null) {
									exec.Insert(m_dim, "", EIXDataType.VarChar, newValues);
								} else {
									lastCol = m_dim.IdAttribute.ColumnRef;
									m_objLastInsert = exec.Insert(m_dim, lastCol.IX_Name, lastCol.Type, newValues);
									resultNode = m_resDoc.CreateElement("update");
									resultNode.SetAttribute("name", m_dim.IdAttribute.ColumnName);
									resultNode.SetAttribute("new", m_objLastInsert.ToString());
									resultNode.SetAttribute("old", sId);
									m_resDoc.DocumentElement.AppendChild(resultNode);

									foreach(string str in m_postExecute) {
										string resStr = exec.ExecuteToString(str.Replace("@ID@", m_objLastInsert.GetType()==typeof(string) ? "'"+m_objLastInsert+"'" : m_objLastInsert.ToString()));
										if(resStr.StartsWith("<")) m_scErrors.Add(resStr);
										else m_scLog.Add(str +" - "+ resStr);
									}
								}
							} catch(SqlException e) {
								m_scErrors.Add(exec.ExceptionXml(e));
							} catch(OleDbException e) {
								m_scErrors.Add(exec.ExceptionXml(e));
							} catch(Exception e) {
								m_scErrors.Add(exec.ExceptionXml(e));
							}
							// Both lists are emptied whether or not the insert succeeded, so the
							// next operation cannot insert the same record again.
							newValues.Clear();
							m_postExecute.Clear();
						}

					}
				}
			}
			string stmt;

			// Pivots the temp table into one column per period, then replaces the matching
			// AcctHist rows. The columns run from PtdBal00 to PtdBalNN, where NN is NbrPer, so
			// NbrPer+1 columns exist.
			if(m_scErrors.Count == 0 && m_dim.IsSolomonBudget) {
				stmt = "ALTER TABLE #ixTmpBudgetLine ADD\n  FiscYr INT NULL";
				for(int i = 0; i <= nMonths; ++i) stmt += String.Format(",\n  PtdBal{0:D2} FLOAT NULL", i);
				exec.ExecuteNonQuery(stmt);

				stmt = "UPDATE #ixTmpBudgetLine\n  SET FiscYr=PeriodId/100";
				// Each line's amount lands in column (PeriodId mod 100) - 1. For example, PeriodId
				// 123405 gives FiscYr 1234 and fills PtdBal04, and every other column gets 0.0.
				for(int i = 0; i <= nMonths; ++i) stmt += String.Format(",\n  PtdBal{0:D2}=case when PeriodId%100-1={0} then PtdBal else 0.0 end", i);
				exec.ExecuteNonQuery(stmt);

				// The AcctHist rows whose tstamps were copied into the temp table are deleted,
				// then re-inserted as grouped sums.
				stmt = "DELETE FROM "+DalConstants.PartnerTablesPrefix+"AcctHist WHERE tstamp\nIN (SELECT tstamp FROM #ixTmpBudgetLine WHERE NOT tstamp IS NULL)";
				exec.ExecuteNonQuery(stmt);

				stmt = "INSERT INTO "+DalConstants.PartnerTablesPrefix+"AcctHist\n  (Acct,Sub,FiscYr,LedgerID,CuryId,AnnBdgt,\n  ";
				for(int i = 0; i <= nMonths; ++i)	stmt += String.Format("PtdBal{0:D2},", i);
				for(int i = 0; i <= nMonths; ++i)	stmt += String.Format("YtdBal{0:D2},", i);
													stmt += "\n  YTDEstimated";
				for(int i = 1; i <= 8; ++i)			stmt += ",User"+i;
													stmt += ",SpreadSheetType,\n  ";
				for(int i = 1; i <= nMonths; ++i)	stmt += String.Format("S4Future{0:D2},", i);
				for(int i = 0; i <= nMonths; ++i)	stmt += String.Format("PtdCon{0:D2},PtdAlloc{0:D2},", i);

													stmt += "\n  NoteID,LUpd_DateTime,LUpd_User,LUpd_Prog,LastClosePerNbr,DistType,Crtd_DateTime,Crtd_User,Crtd_Prog,";
													stmt += "\n  CpnyID,BegBal,BdgtRvsnDate,BalanceType,AnnMemo1)\nSELECT\n  AccountId,SubAccountId,FiscYr,BudgetId,CurrId,SUM(PtdBal),\n  ";
				for(int i = 0; i <= nMonths; ++i)	stmt += String.Format("SUM(PtdBal{0:D2}),", i);
				string strSum = "";
				// Year-to-date columns are running sums. For i=2 the expression is
				// SUM(PtdBal00)+SUM(PtdBal01)+SUM(PtdBal02); Substring(1) drops the leading '+'.
				for(int i = 0; i <= nMonths; ++i) { strSum += String.Format("+SUM(PtdBal{0:D2})", i); stmt += strSum.Substring(1)+","; }
													stmt += "0,0,0,0,0,0,0,0,0,'',\n  ";
				for(int i = 1; i <= nMonths; ++i)	stmt += "0,";
				for(int i = 0; i <= nMonths; ++i)	stmt += "0,0,";
													stmt += "\n  0,getdate(),'GARLAVIK','XLREPORT','','',getdate(),'GARLAVIK','XLREPORT',";
				string clientId = "''";
				// CpnyID comes from a "&ClientId&=value" entry in the ';'-separated global
				// constraint and is inserted verbatim. Without such an entry it is ''.
				foreach(string str in m_strGlobalConstraint.Split(';')) {
					if(str.IndexOf("&ClientId&=") == 0) {
						clientId = str.Substring("&ClientId&=".Length);
						break;
					}
				}
													stmt += String.Format("\n  {0},0,getdate(),'B',0", clientId);
													stmt += "\nFROM #ixTmpBudgetLine\nGROUP BY AccountId,SubAccountId,FiscYr,BudgetId,CurrId";
				exec.ExecuteNonQuery(stmt);
			}

			// For each distinct AcctCode,Instance pair on any "node" element, writes OBGT sums of
			// the float measures from BGT1. It inserts when no row exists and otherwise updates
			// each field.
			if(m_scErrors.Count == 0 && m_dim.IsSAPBudget) {
				StringCollection scFields = new StringCollection();
				foreach(Attribute a in m_dim.MeasureList) {
					if(a.ColumnType == ColType.ctFloat) scFields.Add(a.ColumnName);
				}

				StringCollection scSums = new StringCollection();
				foreach(XmlElement nodeAcct in m_xmlDoc.SelectNodes("//node")) {
					if(nodeAcct.HasAttribute("AcctCode") && nodeAcct.HasAttribute("Instance")) {
						string tstamp = nodeAcct.GetAttribute("AcctCode") + "," + nodeAcct.GetAttribute("Instance");
						if(!scSums.Contains(tstamp)) scSums.Add(tstamp);
					}
				}
				exec.AddLog("Insert/update "+scSums.Count+" SAP sum lines");
				foreach(string items in scSums) {
					try {
						string[] pair = items.Split(',');
						string condition = "AcctCode=" + Executor.MakeSqlString(pair[0]) + " AND Instance=" + Executor.MakeSqlString(pair[1]);
						if(exec.CountRecords(DalConstants.PartnerTablesPrefix, "OBGT", condition) == 0) {
							string[] fields = new string[scFields.Count];
							scFields.CopyTo(fields, 0);
							stmt =	"INSERT INTO "+DalConstants.PartnerTablesPrefix+"OBGT (AbsId,AcctCode,Instance,"+String.Join(",", fields)+",FinancYear) SELECT MAX(BudgId),MAX(AcctCode),"+Executor.MakeSqlString(pair[1])+
									",SUM("+String.Join("),SUM(",fields)+"),MAX(FinancYear) FROM "+DalConstants.PartnerTablesPrefix+"BGT1 JOIN ixvBudScenarios ON (Instance=Id) WHERE "+condition;
							exec.ExecuteNonQuery(stmt);
						} else {
							foreach(string fld in scFields) {
								exec.ExecuteNonQuery("UPDATE "+DalConstants.PartnerTablesPrefix+"OBGT SET "+fld+"=(SELECT SUM("+fld+") FROM "+DalConstants.PartnerTablesPrefix+"BGT1 WHERE "+condition+") WHERE "+condition);
							}
						}
					} catch {
						// A failed pair is recorded and the remaining pairs are still processed.
						m_scErrors.Add("SAP Budget: can't store sum line for "+items);
					}
				}
			}

			if(m_scErrors.Count == 0) {
				if(m_transactionLevel == TransactionLevel.WholeSet)
					exec.Commit();
				exec.Close();
				return 1;
			} else {
				if(m_transactionLevel == TransactionLevel.WholeSet)
					exec.Rollback();
				exec.Close();
				return 0;
			}
		}

		public string ResultXml {
			get { return m_resDoc.OuterXml; }
		}

		private void InsertForeignEntries(Executor exec, ref XmlAttributeCollection attrs) {
			if(attrs.Count == 0) return;
			XmlDocument doc = attrs[0].OwnerDocument;
			EIXAttrType[] lookupTypes = {EIXAttrType.Foreign, EIXAttrType.Remote};
			foreach(EIXAttrType lookupType in lookupTypes) {
				foreach(Attribute atrItem in m_dim.AttributeListByType(lookupType)) {
					Dimension rdim = atrItem.LookupRef;
					ValueList values = new ValueList();
					bool rdimDependent = (m_dim.IdAttribute != null && atrItem.ColumnName.Equals(m_dim.IdAttribute.ColumnName));
					// The index only advances when nothing is removed, because Remove shifts the
					// later attributes down.
					for(int nAttr=0; nAttr<attrs.Count; ) {
						XmlAttribute attr = attrs[nAttr];
						Attribute atr = m_dim.FindAttribute(attr.Name);
						if((object)atr.LookupRef != null && atr.LookupRef.IX_ID == rdim.IX_ID) {
							// Remote attributes use the lookup column's name and type; Foreign
							// ones use the lookup attribute's column.
							values.SetValue(atr.Type == EIXAttrType.Remote ? atr.LookupCol.IX_Name : atrItem.LookupAttr.ColumnName, Executor.MakeSqlString(attr.Value), atr.Type == EIXAttrType.Remote ? atr.LookupCol.CType : atrItem.LookupAttr.ColumnType);
							attrs.Remove(attr);
						} else ++nAttr;
					}
					if(values.Count > 0) {
						if(rdimDependent) values.SetValue(rdim.IdAttribute, "@ID@");
						try {
							Validate(rdim, ref values);

							string stmt = "INSERT INTO "+rdim.PrefixedTableName+" ("+ListItems(values.Keys)+") VALUES ("+ListItems(values.Values)+")";
							if(rdimDependent) m_postExecute.Add(stmt);
							else {
								XmlAttribute attr = doc.CreateAttribute(atrItem.ColumnName);
								attr.Value = exec.ExecuteIdentity(stmt).ToString();
								m_scLog.Add(stmt+" -> "+attr.Value);
								attrs.Append(attr);
							}
						} catch(SqlException e) {
							m_scErrors.Add(exec.ExceptionXml(e));
						} catch(OleDbException e) {
							m_scErrors.Add(exec.ExceptionXml(e));
						} catch(Exception e) {
							m_scErrors.Add(exec.ExceptionXml(e));
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes lookup rows tied to the given id, a single value or a string array. It returns
		/// the "=x" or " IN (...)" suffix that the caller appends after the id column name.
		/// </summary>
		protected virtual string DeleteForeignEntries(Executor exec, object id) {
			string condStr = (id.GetType().IsArray) ? " IN ("+String.Join(",", Array.ConvertAll<string, string>((string[])id, s => Executor.MakeSqlString(s)))+")" : "="+Executor.MakeSqlString(id.ToString());
			EIXAttrType[] lookupTypes = {EIXAttrType.Foreign, EIXAttrType.Remote};
			string result = null;
			foreach(EIXAttrType lookupType in lookupTypes) {
				foreach(Attribute atr in m_dim.AttributeListByType(lookupType)) {
					Dimension rdim = atr.LookupRef;

					string line = "DELETE FROM "+rdim.PrefixedTableName+" WHERE "+rdim.IdAttribute.ColumnName;

					// If the lookup row shares this record's id, it is deleted by the same
					// condition.
					if(atr.ColumnName.Equals(m_dim.IdAttribute.ColumnName)) line += condStr;	//independent form
					else {
						#region Get all foreign keys in sql format
						// Otherwise this reads the record's non-null foreign keys, nulls them in
						// the main table, and then deletes the referenced lookup rows. It skips
						// the lookup dimension when there are no keys.
						IDataReader rd = exec.Execute("SELECT "+atr.ColumnName+" FROM "+m_dim.PrefixedTableName+" WHERE "+m_dim.IdAttribute.ColumnName+condStr+" AND NOT "+atr.ColumnName+" IS NULL");
						string keys = "";
						while(rd.Read()) {
							if(keys.Equals("")) keys = Executor.MakeSqlString(rd.GetValue(0).ToString());
							else keys += ","+Executor.MakeSqlString(rd.GetValue(0).ToString());
						}
						rd.Close();
						if(keys.Equals("")) continue;
						#endregion

						line += (keys.IndexOf(",") > 0) ? " IN ("+keys+")" : "="+keys;
						string detach = "UPDATE "+m_dim.PrefixedTableName+" SET "+atr.ColumnName+"=NULL WHERE "+m_dim.IdAttribute.ColumnName+condStr;
						result = exec.ExecuteToString(detach);
						if(result.StartsWith("<")) m_scErrors.Add(result);
						else m_scLog.Add(detach +" - "+ result);
					}
					result = exec.ExecuteToString(line);
					if(result.StartsWith("<")) m_scErrors.Add(result);
					else m_scLog.Add(line +" - "+ result);
				}
			}
			return condStr;
		}

		/// <summary>
		/// Decodes the node's base64 content in 1000-byte chunks until ReadBase64 returns 0, and
		/// returns the collected bytes.
		/// </summary>
		private byte[] GetBinary(XmlNode node) {
			StringReader sr = new StringReader(node.OuterXml);
			XmlTextReader tr = new XmlTextReader(sr);

			int bufLen = 1000;
			int n = 0;
			byte[] buffer = new byte[bufLen];

			MemoryStream ms;
			if(tr.Read()) n = tr.ReadBase64(buffer, 0, bufLen);
			ms = new MemoryStream(n);
			ms.Write(buffer, 0, n);

			while (n != 0) { n = tr.ReadBase64(buffer, 0, bufLen); ms.Write(buffer, 0, n); }
			return ms.ToArray();
		}

		/// <summary>
		/// Hook that lets subclasses adjust values before a write. The default accepts them
		/// unchanged; every call here sits inside a try, so an exception is recorded as an error.
		/// </summary>
		public virtual bool Validate(Dimension dim, ref ValueList values) { return true; }
	}
}
