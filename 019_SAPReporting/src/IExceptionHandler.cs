using System;

namespace SAP.Reporting
{
	/// <summary>
	/// IExceptionHandler interface provides common services
	/// of exception handler. User-defined exception handler
	/// may expand on this base interface support different 
	/// type of exceptions and provide report and or
	/// prompt for required end-user response/action.
	/// </summary>
	public interface IExceptionHandler
	{
		/// <summary>
		/// Whether Raise rethrows, returns or prompts is left to the implementer.
		/// </summary>
		void Raise(Exception ex);
	}
}
