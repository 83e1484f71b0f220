/*
 * COM-visible list of database back ends, numbered from zero to four in declaration order.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[Guid("7490E023-D062-4e2a-A62E-8E2FB77439E0"), ComVisible(true)]
	public enum	DBProvider
	{
		dbpMSSQL2000,
		dbpMSSQL7,
		dbpORACLE8,
		dbpORACLE9,
		dbpSybase
	}
}
