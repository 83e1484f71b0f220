/*
 * Holds process-wide static settings: an exception handler that callers assign and read, and the
 * title-bar text, which falls back to Utils.AppName until a title is set.
 */
namespace SAP.Reporting
{
	/// <summary>
	/// Summary description for Framework.
	/// </summary>
	public sealed class Framework {
		static private IExceptionHandler m_exceptionHandler;
		static private string s_appTitle;

		private Framework ()
		{
		}

		static public IExceptionHandler ExceptionHandler
		{
			get
			{
				return m_exceptionHandler;
			}
			set
			{
				m_exceptionHandler=value;
			}
		}

        // title to display in the title bar
        static public string AppTitle
        {
            get
            {
                if (s_appTitle != null)
                    return s_appTitle;
                else
                    return Utils.AppName;
            }
            set
            {
                s_appTitle = value;
            }
        }

	}
}
