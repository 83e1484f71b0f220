/*
 * Holds per-search settings, chiefly an instance limit and a list of property/value qualifiers,
 * which the search service copies into a search request.
 */
using System.Collections;

namespace BusinessObjects.Enterprise.Search
{
/// <summary>
/// Option to set additional properties
/// </summary>
public class SearchOptions 
{
	public class Qualifier
	{
		internal string m_property;
		internal string m_value;

		internal Qualifier(string field, string fieldValue)
		{
			m_property = field;
			m_value = fieldValue;
		}


		public virtual string Property
		{
			get
			{
				return m_property;
			}
		}

		public virtual string Value
		{
			get
			{
				return m_value;
			}
		}

	}

	private IList m_qualifiers;
	private int m_maxInstances;
	private bool m_searchDocuments;
	private bool m_searchQueries;
	private bool m_extractCategories;

	private SearchService m_searchService;

	public virtual int MaxInstances
	{
		get
		{
			return m_maxInstances;
		}
		set
		{
			m_maxInstances = value;
		}
	}

	internal SearchOptions(SearchService searchService)
	{	
		m_searchService = searchService;
		m_qualifiers = new ArrayList();
		// A new options object asks for 5 instances and starts with no qualifiers.
		m_maxInstances = 5;
		m_searchDocuments = true;
		m_searchQueries = true;
		m_extractCategories = true;
	}

	
	public virtual void addQualifier(string property, string propertyValue)
	{
		m_qualifiers.Add(new Qualifier(property, propertyValue));
	}


	/// <summary>
	/// Returns the field itself, so qualifiers added later still appear in the collection a caller
	/// already holds.
	/// </summary>
	public virtual ICollection qualifiers()
	{
		return m_qualifiers;
	}
}
}
