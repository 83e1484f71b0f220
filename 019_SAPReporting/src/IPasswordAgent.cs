/*
 * Contract to read, change and check a password, given either raw or encrypted.
 */
namespace SAP.Reporting
{
	public interface IPasswordAgent
	{
		string GetPassword();
		void SetPassword(string oldPassword, string password);
		bool ValidatePassword(string password, bool isEncrypted);
	}
}
