using System;
using System.Xml;
using System.Collections;
using log4net;

namespace BusinessObjects.Enterprise.Search
{
/// <summary>
/// Search request sent to the search service. argsToXml writes the request and parseXmlArgs reads
/// one back.
/// </summary>
public class ExecuteSearchCommand : Command
{
	public string queryString;
	public string format;
	public ICollection qualifiers;

	public int begin = 0;
	/// <summary>
	/// Default search service is boe.
	/// </summary>
	private String[] searchagents = new string[]{ PlatformSearchConstants.PLATFORM_SEARCH_BOE_SEARCH_AGENT };
	/// <summary>
	/// Search all of the categories.
	/// </summary>
	private CategoryTypes[] categoryTypes = new CategoryTypes[] { CategoryTypes.ALL_CATEGORY};
	/// <summary>
	/// Max number of categories to be returned.
	/// </summary>
	private int maxCategories = 10;
	/// <summary>
	/// Max number of subcategories to be returned under each top categories.
	/// </summary>
	private int maxSubCategories = 20;
	public string[] categories = null;

	/// <summary>
	/// Search category name 
	/// </summary>
	public enum CategoryTypes
	{
		METADATA_CATEGORY,
		CONTENT_CATEGORY,
		ALL_CATEGORY
	}

	/// <summary>
	/// Set to true, highlight information will be returned in the result.
	/// </summary>
	public bool highLightingInfo = true;
	/// <summary>
	/// Set to true, hit links will be returned in the result.
	/// Hit links are string of all property names from the matched info instance joined together.  
	/// </summary>
	public bool hitLinks = true;
	
	/// <summary>
	/// Set to true, hit categories will be returned in the result.
	/// </summary>
	public bool hitPrompts = true;
	/// <summary>
	/// Set to true, suggested queries will be returned in the result.
	/// </summary>
	public bool suggestedQueries = true;
	/// <summary>
	/// Set to true, categories information will be returned in the result.
	/// </summary>
	public bool categoryInfo = true;

	/// <summary>
	/// Set to true, all of the instances of one document will be grouped under
	/// parent document.
	/// </summary>
	public bool groupInstancesUnderParent = true;


	/// <summary>
	/// Page number of the result set, starting from 0.
	/// </summary>
	public int page = -1;

	/// <summary>
	/// Number of instances per page.
	/// </summary>
	public int pageSize = -1;


	/// <summary>
	/// Set to false, the result will be grouped under category first.  Otherwise under the
	/// info type first.
	/// </summary>
	public bool groupFacetsByType = false;


	/// <summary>
	/// Default maximum number of relevant documents to return for every category
	/// to all the categories of search result.
	/// </summary>
	public int maxInstances = -1;

	/// <summary>
	/// Max hits link per document instance.
	/// </summary>
	public int maxHitLinks = 1;

	/// <summary>
	/// Max document to return.
	/// </summary>
	public int maxDocuments = 1000;

	/// <summary>
	/// Opaque agent values used as written. searchagent goes into the root SEARCH_AGENT attribute,
	/// and searchAgent is repeated once for each entry in searchagents.
	/// </summary>
	private String searchagent = "AVnCtPljzUZGqVnO7BoAJu8";
	private String searchAgent = "AXk3RFXWBDRDtH5pfOJ6ilE";
	public static String SEARCH_AGENT = "searchagent";

	private int MaxDocuments
	{
		get { return maxDocuments; }
		set { maxDocuments = value; }
	}

	private int MaxHitLinks
	{
		get { return maxHitLinks; }
		set { maxHitLinks = value; }
	}

	private int MaxInstances
	{
		get { return maxInstances; }
		set { maxInstances = value; }
	}

	private bool GroupInstancesUnderParent
	{
		get { return groupInstancesUnderParent; }
		set { groupInstancesUnderParent = value; }
	}

	private bool HitLinks
	{
		get { return hitLinks; }
		set { hitLinks = value; }
	}

	private bool GroupFacetsByType
	{
		get { return groupFacetsByType; }
		set { groupFacetsByType = value; }
	}

	private bool SuggestedQueries
	{
		get { return suggestedQueries; }
		set { suggestedQueries = value; }
	}

	private bool CategoryInfo
	{
		get { return categoryInfo; }
		set { categoryInfo = value; }
	}

	private bool HighLightingInfo
	{
		get { return highLightingInfo; }
		set { highLightingInfo = value; }
	}

	private int Page
	{
		get { return page; }
		set { page = value; }
	}

	private int PageSize
	{
		get { return pageSize; }
		set { pageSize = value; }
	}


	/// <summary>
	/// Writes the command arguments as child elements, each carrying a "value" attribute. Booleans
	/// go through Convert.ToString, so they appear as "True" or "False".
	/// </summary>
	protected internal override void argsToXml(XmlTextWriter serializer)
	{
		// --------------------------------------
		// step 0: SearchService properties
		// --------------------------------------
		
		serializer.WriteAttributeString(SEARCH_AGENT, "", "" + searchagent);

		// --------------------------------------
		// step 1: SearchCommand properties
		// --------------------------------------

		// store queryString
		serializer.WriteStartElement("queryString", "");
		serializer.WriteAttributeString("value", "", queryString);
		serializer.WriteEndElement();

		serializer.WriteStartElement("format", "");
		serializer.WriteAttributeString("value", "", format);
		serializer.WriteEndElement();
		
		// store searchAgents
		serializer.WriteStartElement("searchAgents", "");
		// The size attribute gives the element count and is "0" when the array is null. The loop
		// guard below also tolerates null, so a null array yields an empty element and no
		// exception.
		serializer.WriteAttributeString("size", "", searchagents != null ? Convert.ToString(searchagents.Length):"0" );
		for (int i = 0; searchagents != null && i < searchagents.Length; i++)
		{
			serializer.WriteStartElement("searchAgent", "");
			// Every entry writes the same searchAgent field, not searchagents[i]. The array only
			// decides how many entries there are.
			serializer.WriteAttributeString("value", "", searchAgent);
			serializer.WriteEndElement();
		}
		serializer.WriteEndElement();

		serializer.WriteStartElement("highLightingInfo", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(HighLightingInfo));
		serializer.WriteEndElement();

		// store hitLinks
		serializer.WriteStartElement("hitLinks", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(HitLinks));
		serializer.WriteEndElement();

		//store hitPrompts
		serializer.WriteStartElement("hitPrompts", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(hitPrompts));
		serializer.WriteEndElement();

		//store suggestedQueries
		serializer.WriteStartElement("suggestedQueries", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(SuggestedQueries));
		serializer.WriteEndElement();

		//store CategoryInfo
		serializer.WriteStartElement("categoryInfo", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(CategoryInfo));
		serializer.WriteEndElement();

		// groupInstancesUnderParent
		serializer.WriteStartElement("groupInstancesUnderParent", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(GroupInstancesUnderParent));
		serializer.WriteEndElement();

		// maxHitLinks
		serializer.WriteStartElement("maxHitLinks", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(MaxHitLinks));
		serializer.WriteEndElement();

		// maxDocuments
		serializer.WriteStartElement("maxDocuments", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(MaxDocuments));
		serializer.WriteEndElement();

		// groupSearchFacetsByType
		serializer.WriteStartElement("groupFacetsByType", "");
		serializer.WriteAttributeString("value", "", Convert.ToString(GroupFacetsByType));
		serializer.WriteEndElement();

		// store SearchRange
		serializer.WriteStartElement("range", "");
		// A negative value means "unset", so -1 is sent as the server default. For example, page
		// -1 becomes "0" and pageSize -1 becomes "10". Zero passes through unchanged.
		serializer.WriteAttributeString("begin", "", Convert.ToString(begin));
		serializer.WriteAttributeString("page", "", page > -1 ? Convert.ToString(page) : "0");
		serializer.WriteAttributeString("pagesize", "", pageSize > -1 ? Convert.ToString(pageSize) : "10");
		serializer.WriteAttributeString("maxCategories", "", Convert.ToString(maxCategories));
		serializer.WriteAttributeString("maxSubCategories", "", Convert.ToString(maxSubCategories));
		// A maxInstances of -1 is sent as "0". The maxInfoBlocks attribute is always "3".
		serializer.WriteAttributeString("maxinstances", "", maxInstances > -1 ? Convert.ToString(maxInstances) : "0");
		serializer.WriteAttributeString("maxInfoBlocks", "", "3");
		serializer.WriteEndElement();

		// store categoryTypes
		serializer.WriteStartElement("categoryTypes", "");
		serializer.WriteAttributeString("size", "", categoryTypes != null ? Convert.ToString(categoryTypes.Length):"0" );
		for (int i = 0; categoryTypes != null && i < categoryTypes.Length; i++)
		{
			serializer.WriteStartElement("categoryType", "");
			// The enum name is written, for example "ALL_CATEGORY", not its numeric value.
			serializer.WriteAttributeString("value", "", "" + categoryTypes[i]);
			serializer.WriteEndElement();
		}
		serializer.WriteEndElement();

		// store categories
		serializer.WriteStartElement("categories", "");
		serializer.WriteAttributeString("size", "", categories != null ? Convert.ToString(categories.Length):"0" );
		for (int i = 0; categories != null && i < categories.Length; i++)
		{
			serializer.WriteStartElement("category", "");
			// Null category entries are written as empty strings, so the element count always
			// matches size.
			serializer.WriteAttributeString("value", "", categories[i] != null ? categories[i] : "");
			serializer.WriteEndElement();
		}
		serializer.WriteEndElement();

		//store Qualifiers
		serializer.WriteStartElement("qualifiers", "");
		serializer.WriteAttributeString("size", "", qualifiers != null ? Convert.ToString(qualifiers.Count) :"0");
		if (qualifiers != null)
		{
			foreach (SearchOptions.Qualifier qualifier in qualifiers)
			{
				serializer.WriteStartElement("qualifier", "");
				serializer.WriteAttributeString("property", "", qualifier.Property);
				serializer.WriteAttributeString("value", "", qualifier.Value);
				serializer.WriteEndElement();
			}
		}
		serializer.WriteEndElement();
	}


	/// <summary>
	/// Reads the fields in a fixed order: queryString, format, range, categories, qualifiers. Each
	/// loop skips forward until it finds the named start element, so elements out of that order are
	/// missed. If an element is absent the loop keeps calling Read past end of input and never
	/// exits.
	/// </summary>
	protected internal override void parseXmlArgs(XmlTextReader parser)
	{
		while (!parser.IsStartElement("queryString"))
			parser.Read();
		queryString = parser.GetAttribute("value", "");

		while (!parser.IsStartElement("format"))
			parser.Read();
		format = parser.GetAttribute("value", "");

		while (!parser.IsStartElement("range"))
			parser.Read();
		// Convert.ToInt32 returns 0 when the attribute is absent (null) and throws FormatException
		// when the text is not numeric.
		begin = Convert.ToInt32(parser.GetAttribute("begin", ""));
		page = Convert.ToInt32(parser.GetAttribute("page", ""));
		pageSize = Convert.ToInt32(parser.GetAttribute("pagesize", ""));
		maxInstances = Convert.ToInt32(parser.GetAttribute("maxinstances", ""));

		while (!parser.IsStartElement("categories"))
			parser.Read();
		int size = Convert.ToInt32(parser.GetAttribute("size", ""));
		// A negative size makes the array allocation throw.
		categories = new string[size];
		for (int i = 0; i < size; i++)
		{
			while (!parser.IsStartElement("category"))
				parser.Read();
			categories[i] = parser.GetAttribute("value", "");
			// Moves past the current element so the next search does not match the same category
			// again.
			parser.Read();
		}

		while (!parser.IsStartElement("qualifiers"))
			parser.Read();
		size = Convert.ToInt32(parser.GetAttribute("size", ""));
		// Requires qualifiers to be null or an ArrayList. When it is null, a new list is created;
		// when it is another ICollection type, the cast throws. Parsing replaces its contents in place.
		if (qualifiers == null)
			qualifiers = new ArrayList();
		ArrayList al = (ArrayList) qualifiers;
		al.Clear();
		for (int i = 0; i < size; i++)
		{
			while (!parser.IsStartElement("qualifier"))
				parser.Read();
			String field = parser.GetAttribute("property", "");
			String fieldValue = parser.GetAttribute("value", "");
			al.Add(new SearchOptions.Qualifier(field, fieldValue));
			parser.Read();
		}
	}


	protected internal override int getId()
	{
		return id;
	}

	/// <summary>
	/// Command id used by the command factory to create this type.
	/// </summary>
	public static int id = 1;
}
}
