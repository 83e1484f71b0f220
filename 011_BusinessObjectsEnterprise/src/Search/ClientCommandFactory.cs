using System;
namespace BusinessObjects.Enterprise.Search
{
	
	/// <summary> This is a factory for a client side to construct XML messages via integer value of
	/// a class. A command is then marshalled into an XML string by toXml method. The factory
	/// is also capable of parsing XML messages as a result from the common.*Request.Response class.
	/// 
	/// </summary>
	/// <summary> Constructs and sets up the command object. </summary>
	/// <param name="logonToken">logon token
	/// </param>
	public class ClientCommandFactory:CommandFactory
	{
		private System.String logonToken;
		
		public ClientCommandFactory(System.String logonToken)
		{
			this.logonToken = logonToken;
		}
		/// <summary> Constructs a command based on its integer value.
		/// 
		/// </summary>
		/// <param name="i">integer value of the command
		/// </param>
		/// <returns> a Command
		/// 
		/// </returns>
		/// <seealso cref="#CommandFactory.makeIndex">
		/// </seealso>
		/// <seealso cref="#CommandFactory.executeSearch">
		/// </seealso>
		/// <seealso cref="#CommandFactory.createDocument">
		/// </seealso>
		
		public override Command createCommand(int i)
		{
			// An unrecognised id leaves cmd null, and null is returned instead of an exception
			// being thrown.
			Command cmd = null;
			switch (i)
			{
				
				case CommandFactory.makeIndex: 
					cmd = new MakeIndexCommand();
					break;
				
				case CommandFactory.executeSearch: 
					cmd = new ExecuteSearchCommand();
					break;
				
				case CommandFactory.createDocument: 
					cmd = new CreateDocumentCommand();
					break;
	
				default: 
					break;
				
			}
			
			// The logon token is attached only to a created command. Each one gets the token given
			// to this factory.
			if (cmd != null)
			{
				cmd.ltoken = logonToken;
			}
			
			return cmd;
		}
	}
}
