using System;

using Microsoft.Win32;

namespace SAP.Reporting {
	/// <summary>
	/// A class to access and modify entries in the registry
	/// </summary>
	public sealed class RegistryUtils {
		
		private RegistryUtils ()
		{
		}
		#region Int registry values

		/// <summary>
		/// Gets a registry value and converts it to an integer zero if unable.
		/// </summary>
		/// <param name="subKey">The path to the registry value. (Relative to HKEY_CURRENT_USER)</param>
		/// <param name="name">The name of the registry Key</param>
		/// <returns>Either the value read, or zero if unable to</returns>
		public static int GetRegistryInt (string subKey, string name) 
		{
			return GetRegistryInt (subKey, name, 0);
		}

		/// <summary>
		/// Gets a registry value and converts it to an integer zero if unable.
		/// </summary>
		/// <param name="subKey">The path to the registry value. (Relative to HKEY_CURRENT_USER)</param>
		/// <param name="name">The name of the registry Key</param>
		/// <param name="defaultValue">The default value used if unable to</param>
		/// <returns>Either the value read, or default value if unable to</returns>
		public static int GetRegistryInt (string subKey, string name, int defaultValue)
		{
			// The default goes through the same conversion, so a non-numeric stored value falls
			// back to defaultValue after a warning.
			object value = GetRegistryValue (subKey, name, defaultValue);

			try
			{
				return Convert.ToInt32 (value);
			}
			catch (Exception e)
			{
				// value is never null here unless the stored value is null, since GetRegistryValue
				// returns the default otherwise.
				Utils.TraceWarning ("Failed to convert registry value to int. Key: "+subKey+" Name: "+name+" Value: "+value.ToString());
				Utils.TraceWarning (e);
			}
			return defaultValue;
		}
		#endregion

		#region Boolean registry values

		/// <summary>
		/// Gets a registry value and converts it to a boolean (false if unable)
		/// </summary>
		/// <param name="subKey">The path to the registry value. (Relative to HKEY_CURRENT_USER)</param>
		/// <param name="name">The name of the registry Key</param>
		/// <returns>Either the value read, or false if unable to</returns>
		public static bool GetRegistryBool (string subKey, string name)
		{
			return GetRegistryBool (subKey, name, false);
		}

		/// <summary>
		/// Gets a registry value and converts it to a boolean (false if unable)
		/// </summary>
		/// <param name="subKey">The path to the registry value. (Relative to HKEY_CURRENT_USER)</param>
		/// <param name="name">The name of the registry Key</param>
		/// <param name="defaultValue">The default value used if unable to</param>
		/// <returns>Either the value read, or default value if unable to</returns>
		public static bool GetRegistryBool (string subKey, string name, bool defaultValue)
		{
			object value = GetRegistryValue (subKey, name, defaultValue);

            // Accepts "0", "1", "true" or "false" in any case with surrounding spaces; anything
            // else returns defaultValue.
            string strValue = value.ToString().Trim().ToLower();
            switch (strValue)
            {
                case "0":
                case "false":
                    return false;
                case "1":
                case "true":
                    return true;
            }
			return defaultValue;
		}

		#endregion

		#region String registry values

		/// <summary>
		/// Gets a registry value as a string.
		/// </summary>
		/// <param name="subKey">The path to the registry value. (Relative to HKEY_CURRENT_USER)</param>
		/// <param name="name">The name of the registry Key</param>
		/// <returns>Either the value read, or null if unable to</returns>
		public static string GetRegistryString (string subKey, string name)
		{
			// A stored non-string value, such as a DWORD, gives null instead of its text.
			return GetRegistryValue (subKey, name, null) as string;
		}

		/// <summary>
		/// Gets a registry value as a string.
		/// </summary>
		/// <param name="subKey">The path to the registry value. (Relative to HKEY_CURRENT_USER)</param>
		/// <param name="name">The name of the registry Key</param>
		/// <param name="defaultValue">The default value used if unable to</param>
		/// <returns>Either the value read, or defaultValue if unable to</returns>
		public static string GetRegistryString (string subKey, string name, string defaultValue)
		{
			return GetRegistryValue (subKey, name, defaultValue) as string;
		}

		#endregion
		#region Generic Read methods
		/// <summary>
		/// Gets a registry value from HKEY_CURRENT_USER
		/// </summary>
		/// <param name="subKey">The path to the registry value</param>
		/// <param name="name">The name of the Key</param>
		/// <returns>The value read or null</returns>
		public static object GetRegistryValue (string subKey, string name) 
		{
			return GetRegistryValue (subKey, name, null);
		}

		/// <summary>
		/// Gets a registry value from HKEY_CURRENT_USER
		/// </summary>
		/// <param name="subKey">The path to the registry value</param>
		/// <param name="name">The name of the Key</param>
		/// <param name="defaultValue">The default value to return if unable to</param>
		/// <returns>The value read or the default value if unable to</returns>
		public static object GetRegistryValue (string subKey, string name, object defaultValue) 
		{
			return GetRegistryValue (Registry.CurrentUser, subKey, name, defaultValue);
		}

		/// <summary>
		/// Gets a registry value from a specified Hive
		/// </summary>
		/// <param name="root">The root node (HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE)</param>
		/// <param name="subKey">The path to the registry value</param>
		/// <param name="name">The name of the Key</param>
		/// <param name="defaultValue">The default value to return if unable to</param>
		/// <returns>The value read or the default value if unable to</returns>
		public static object GetRegistryValue (RegistryKey root, string subKey, string name, object defaultValue)
		{
			try 
			{
				// Opened read-only; a missing key returns the default with a warning, not an
				// error.
				using (RegistryKey key = root.OpenSubKey (subKey)) 
				{
					if (key == null) 
					{
						Utils.TraceWarning ("Failed to read Registry Key: "+subKey+" Name: "+name);
						return defaultValue;
					}

					// A missing name inside an existing key also returns defaultValue.
					return key.GetValue (name, defaultValue);
				}
			}
			catch (Exception e) 
			{
				Utils.TraceError ("Error while trying to read Registry Key: "+subKey+" Name: " + name);
				Utils.TraceError (e);
				return defaultValue;
			}
		}
		#endregion

		#region Generic Write methods

		/// <summary>
		/// Sets a registry value in HKEY_CURRENT_USER
		/// </summary>
		/// <param name="subKey">The path to the registry value</param>
		/// <param name="name">The name of the Key</param>
		/// <param name="value">The value to write</param>
		public static bool SetRegistryValue (string subKey, string name, object value) 
		{
			return SetRegistryValue (Registry.CurrentUser, subKey, name, value);
		}

		/// <summary>
		/// Sets a registry value in a specified Hive
		/// </summary>
		/// <param name="root">The root node (HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE)</param>
		/// <param name="subKey">The path to the registry value</param>
		/// <param name="name">The name of the Key</param>
		/// <param name="value">The value to write</param>
		public static bool SetRegistryValue (RegistryKey root, string subKey, string name, object value) 
		{
			try 
			{
				// CreateSubKey creates the whole path if absent, so writing never needs the key to
				// exist first.
				using (RegistryKey key = root.CreateSubKey (subKey)) 
				{
					if (key == null) 
					{
						Utils.TraceWarning ("Unable to write to Registry Key: "+subKey+" Name: "+name);
						return false;
					}

					// The registry type is inferred from the runtime type of value.
					key.SetValue (name, value);
				}

				return true;
			}
			catch (Exception e) 
			{
				Utils.TraceError ("Error while trying to write to Registry Key: "+subKey+" Name: " + name);
				Utils.TraceError (e);
			    return false;
			}
		}

		#endregion

		#region Generic Delete methods

		/// <summary>
		/// Deletes a registry value from HKEY_CURRENT_USER
		/// </summary>
		/// <param name="subKey">The path to the registry value</param>
		/// <param name="name">The name of the Key</param>
		/// <returns>true if successful, otherwise false</returns>
		public static bool DeleteRegistryValue (string subKey, string name)
		{
			return DeleteRegistryValue (Registry.CurrentUser, subKey, name);
		}

		/// <summary>
		/// Deletes a registry value from a specified Hive
		/// </summary>
		/// <param name="root">The root node (HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE)</param>
		/// <param name="subKey">The path to the registry value</param>
		/// <param name="name">The name of the Key</param>
		/// <returns>true if successful, otherwise false</returns>
		public static bool DeleteRegistryValue (RegistryKey root, string subKey, string name)
		{
			try 
			{
				// Opened writable; a missing key counts as success.
				using (RegistryKey key = root.OpenSubKey (subKey, true)) 
				{
					if (key != null) 
					{
						// false stops DeleteValue from throwing when the name is absent.
						key.DeleteValue (name, false);
					}
				}

				return true;
			}
			catch (Exception e) 
			{
				Utils.TraceError ("Error while trying to delete Registry Key: "+subKey+" Name: " + name);
				Utils.TraceError (e);
				return false;
			}
		}

		#endregion
	}
}
