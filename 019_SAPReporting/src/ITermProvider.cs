namespace SAP.Reporting
{
	/// <summary>
	/// ITermProvider interface should be implemented in any
	/// class that is supposed be the provider of term/translation.
	/// </summary>
	public interface ITermProvider {
		string Language { get;}
		string AppTitle { get;}
		bool HasTerm(string termId);
		string GetTerm(string termId);
		string GetTerm(string termId, string param);
		string GetTerm(string termId, string param, string param2);
		string GetTerm(string termId, string param, string param2, string param3);
		/// <summary>
		/// Fixed overloads cover one to three parameters; calls with four or more bind to this
		/// params form.
		/// </summary>
		string GetTerm(string termId, params string[] paramList);
	}
}
