using System;
using System.Globalization;

namespace BusinessObjects.Enterprise.Ras21
{
	/// <summary>
	/// RAS21ResourceBundle is static access to the resource file for the RAS21 binary.
	/// All messages to the end user are stored in the resource file.
	/// Only a few messages are visible to the end-user since normally, other components
	/// may actually be the client of RAS.
	/// </summary>
	public class RAS21ResourceBundle
	{
		/// <summary>
		/// Gets a string from the resourece file.
		/// The locale depends on the client correctly passing their PriorityContext object.
		/// This function will set the current thread's locale.
		/// </summary>
		/// <param name="id">ID of the string within the resource file.</param>
        /// <param name="locale">locale that the string will be looked up by.</param>
        /// <param name="substitutionStrings">Strings to replace within the language</param>
		/// <returns>String of what is in the resource file.</returns>
		internal static string getString(string id, CultureInfo locale, string[] substitutionStrings)
		{
            string csString = getString(id, locale);

            if (substitutionStrings != null)
            {
                // Resource text uses {0}, {1}, ... placeholders; a brace that is not a valid
                // placeholder makes String.Format throw FormatException.
                csString = String.Format(csString, substitutionStrings);
            }
            return (csString);
		}
		/// <summary>
		/// Gets a string from the resourece file.
		/// The locale depends on the client correctly passing their PriorityContext object.
		/// This function will set the current thread's locale.
		/// </summary>
		/// <param name="id">ID of the string within the resource file.</param>
		/// <param name="locale">locale that the string will be looked up by.</param>
		/// <returns>String of what is in the resource file.</returns>
		internal static string getString(string id, CultureInfo locale)
		{
			// With no locale given, the thread's formatting culture is used as the language.
			if (locale == null)
			{
				locale = System.Threading.Thread.CurrentThread.CurrentCulture;
			}

			// Changes the calling thread's UI culture and leaves it changed after the call; the
			// resource manager picks its language from this.
			System.Threading.Thread.CurrentThread.CurrentUICulture = locale;

            //Get the "string" from the file based resources in the current directory
            System.Resources.ResourceManager oResMgr = System.Resources.ResourceManager.CreateFileBasedResourceManager("RAS21Resources", ".", null);
            string sString = "";
            try
            {
                // A key that is not in the file makes GetString return null rather than throw.
                sString = oResMgr.GetString(id);
            }
			catch (System.Resources.MissingManifestResourceException) 
			{
				// If the resource files are missing, the message text names the ID instead of
				// throwing.
				sString = "Could not retrieve resource: " + id;
			}
            return sString;
		}

        /// <summary>
        /// Gets a String from the resource file and formats it to include the substitution of the
        /// first variable.
        /// The locale depends on the client correctly passing their PriorityContext object.
        /// This function will set the current thread's locale.
        /// </summary>
        /// <param name="id">ID of the string within the resource file.</param>
        /// <param name="locale">locale that the string will be looked up by.</param>
        /// <param name="arg1">String #1 to substitute into the Resource String</param>
        /// <returns>String of what is in the resource file with strings substituted.
        /// Substituted in order passed in - #1, etc.
        /// </returns>
        internal static string getString(string id, CultureInfo locale, String arg1)
		{
			String[] s = new String[1];
			s[0] = arg1;
			return getString(id, locale, s);
        }

		/// <summary>
		/// Gets a String from the resource file and formats it to include the
		/// substitution of the first two variables passed in.
		/// </summary>
		/// <param name="id">ID of the string within the resource file.</param>
		/// <param name="locale">locale that the string will be looked up by.</param>
		/// <param name="arg1">String #1 to substitute into the Resource String</param>
		/// <param name="arg2">String #2 to substitute into the Resource String</param>
		/// <returns>String of what is in the resource file with strings substituted.
		/// Substituted in order passed in - #1, etc.
		/// </returns>
		internal static string getString(string id, CultureInfo locale, String arg1, String arg2)
        {
			String[] s = new String[2];
			s[0] = arg1;
			s[1] = arg2;
			return getString(id, locale, s);
        }

        /// <summary>
        /// Gets a String from the resource file and formats it to include the
        /// substitution of the first three variables passed in.
        /// </summary>
        /// <param name="id">ID of the string within the resource file.</param>
        /// <param name="locale">locale that the string will be looked up by.</param>
        /// <param name="arg1">String #1 to substitute into the Resource String</param>
        /// <param name="arg2">String #2 to substitute into the Resource String</param>
        /// <param name="arg3">String #3 to substitute into the Resource String</param>
        /// <returns>String from the resource file with strings substituted.</returns>
        internal static string getString(string id, CultureInfo locale, String arg1, String arg2,
			String arg3)
        {
			String[] s = new String[3];
			s[0] = arg1;
			s[1] = arg2;
			s[2] = arg3;
			return getString(id, locale, s);
        }

		/// <summary>
		/// Constant for above string IDs
		/// </summary>
		internal readonly static string ERR_URL_INVL_ARG = "ERR_URL_INVL_ARG";

		/// <summary>
		/// Constant for above string IDs
		/// </summary>
		internal readonly static string ERR_INTERNAL = "ERR_INTERNAL";

		/// <summary>
		/// Constant for above string IDs
		/// </summary>
		internal readonly static string ERR_FAILED_REQUEST = "ERR_FAILED_REQUEST";

		/// <summary>
		/// Constant for above string IDs
		/// </summary>
        internal readonly static string ERR_READ_DOCUMENT_FAILURE = "ERR_READ_DOCUMENT_FAILURE";

		/// <summary>
		/// Constant for above string IDs
		/// </summary>
        internal readonly static string ERR_COMM_FAILURE = "ERR_COMM_FAILURE";

		/// <summary>
		/// IDs of the messages for the errors a server result reports.
		/// </summary>
		internal readonly static string ERR_EXT_PROC_FAILURE = "ERR_EXT_PROC_FAILURE";
		internal readonly static string ERR_INVALID_FORMAT = "ERR_INVALID_FORMAT";
		internal readonly static string ERR_FILEOPEN = "ERR_FILEOPEN";
		internal readonly static string ERR_FILECREATE = "ERR_FILECREATE";
		internal readonly static string ERR_VERIFY_PWD_FAILED = "ERR_VERIFY_PWD_FAILED";
		internal readonly static string ERR_DB_VERIFY_FAILED = "ERR_DB_VERIFY_FAILED";
		internal readonly static string ERR_DB_LOGON_FAILED = "ERR_DB_LOGON_FAILED";
		internal readonly static string ERR_WAREHOUSE_USER_ACCESS_ERROR = "ERR_WAREHOUSE_USER_ACCESS_ERROR";
		internal readonly static string ERR_PROCESS_FAILED = "ERR_PROCESS_FAILED";
		internal readonly static string ERR_BC_BUILD_ERROR = "ERR_BC_BUILD_ERROR";
		internal readonly static string ERR_BC_ROW_GET_ERROR = "ERR_BC_ROW_GET_ERROR";
		internal readonly static string ERR_BC_FILE_OPEN_ERROR = "ERR_BC_FILE_OPEN_ERROR";
		internal readonly static string ERR_BC_FILE_CREATE_ERROR = "ERR_BC_FILE_CREATE_ERROR";
		internal readonly static string ERR_OM_ROW_FETCH_ERROR = "ERR_OM_ROW_FETCH_ERROR";
		internal readonly static string ERR_OM_FIELD_FETCH_ERROR = "ERR_OM_FIELD_FETCH_ERROR";
		internal readonly static string ERR_OM_FILTER_SET_ERROR = "ERR_OM_FILTER_SET_ERROR";
	}
}
