/*
 * Declares database connection details, plus the provider flags and cache categories used with
 * them.
 */
using System;

namespace SAP.Reporting
{
	[Flags]
	public enum DbProvider
	{
		None = 0,
		MSSQL2000 = 1,
		MSSQL7 = 2,
		/// <summary>
		/// The combined values are MSSQL = 1|2 = 3 and ORACLE = 4|8 = 12, so masking with either
		/// one matches both versions.
		/// </summary>
		MSSQL = MSSQL2000 | MSSQL7,
		ORACLE8 = 4,
		ORACLE9 = 8,
		ORACLE = ORACLE8 | ORACLE9
	}

	public enum CacheCategory
	{
		Other,
		Lookup,
		Meta,
		Report
	}

	public interface IDbInfo
	{
		string Name { get; set; }
		string Description { get; set; }
		DbProvider Provider { get; set; }
		string Server { get; set; }
		string Database { get; set; }
		string User { get; set; }
		string Password { get; set; }
		string Constraint { get; set; }

		string[] ToArray();
	}
}
