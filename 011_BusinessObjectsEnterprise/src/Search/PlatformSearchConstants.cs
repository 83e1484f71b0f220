/*
 * Exposes one shared static string to the search code under a single public name.
 */
using System;
namespace BusinessObjects.Enterprise.Search
{
	
	
	public static class PlatformSearchConstants
	{
		public static System.String PLATFORM_SEARCH_BOE_SEARCH_AGENT = "AXk3RFXWBDRDtH5pfOJ6ilE";
	}
}
