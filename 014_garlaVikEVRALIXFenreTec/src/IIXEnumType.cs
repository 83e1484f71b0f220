/*
 * COM-visible contract for a named set of string keys mapped to integer values, with access by key
 * or by position, and with persistence calls.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	#region IIXEnumType interface

	[ComVisible(true), Guid("B7AE82CE-926C-4d9a-B690-A5E0976E29EA")]
	public interface IIXEnumType
	{
		#region EnumType Methods
		IIXEnumType Clone();
		int this[string key]{get; set;}
		bool Contains(string key);
		bool IsEqual(IIXEnumType iet);
		#endregion EnumType Methods

		#region Fields
		string Name{get; set;}
		int ID{get;set;}
		Guid GUID { get;}
		EnumType Type{get;set;}
		int	Count{get;}
		#endregion 

		#region EnumType Query
				/// <summary>
				/// CIXXmlGen reads pairs by position from 0 to Count - 1 with GetKey and GetValue,
				/// and rebuilds a type through Add.
				/// </summary>
				string	GetKey(int index);
				int		GetValue(int index);
				int		GetValue(string key);
				void	Add(string key, int Value);
				void	Remove(string key);

		#endregion EnmType Query

		#region sqlClient functions
				string	ToString();
				void	Save();
				void	Insert();
				void	Delete();

		#endregion
	}
	#endregion IIXEnumType interface
}
