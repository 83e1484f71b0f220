namespace BusinessObjects.Enterprise.Search
{
	/// <summary>
	/// The search server's client that GetService hands out.
	/// </summary>
	public interface ISearchService
	{
		string index();
		string search(string query, string format);
		CreateDocumentRequest NewCreateDocumentRequest();
	}
}
