/*
 * Holds one statement to run, with its command type (Text unless given) and an optional parameter
 * array that stays null when omitted.
 */
using System.Data;

namespace DalObjects
{
	public class CommandPart
	{
		public string Statement;
		public CommandType CmdType;
		public object[] Parameters;
		
		public CommandPart(string stmt)
		{
			Statement = stmt;
			CmdType = CommandType.Text;
		}

		public CommandPart(string stmt, CommandType type)
		{
			Statement = stmt;
			CmdType = type;
		}

		public CommandPart(string stmt, CommandType type, object[] parameters)
		{
			Statement = stmt;
			CmdType = type;
			Parameters = parameters;
		}


	}
}
