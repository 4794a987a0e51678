/*
 * Keeps a single set of user credentials in the Xamarin.Auth account store under the app's service
 * name. The user id is stored as the account Username, and the password and email are stored as
 * properties. Every read takes only the first account found, so a read returns null when nothing
 * is stored.
 */
using System.Linq;
using Xamarin.Auth;
using Xamarin.Forms;
[assembly: Dependency(typeof(brivaria.ibdfighter.Android.CredentialsService))]


namespace brivaria.ibdfighter.Android
{
	public class CredentialsService : ICredentialsService
	{
        public string UserGuid => AccountStore.Create(Forms.Context).FindAccountsForService(Constants.AppName).FirstOrDefault()?.Username;
        /// <summary>
        /// SaveCredentials always adds Password and Email together, so any account it saved has
        /// both keys.
        /// </summary>
        public string UserSecret => AccountStore.Create(Forms.Context).FindAccountsForService(Constants.AppName).FirstOrDefault()?.Properties["Password"];

        public string UserEmail => AccountStore.Create(Forms.Context).FindAccountsForService(Constants.AppName).FirstOrDefault()?.Properties["Email"];

        public void SaveCredentials(string userName, string password, string email)
		{
			// All three values must be non-blank; otherwise nothing is saved and no error is
			// raised.
			if (!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password) && !string.IsNullOrWhiteSpace(email))
			{
				Account account = new Account
				{
					Username = userName
				};
				account.Properties.Add("Password", password);
				account.Properties.Add("Email", email);
				AccountStore.Create(Forms.Context).Save(account, Constants.AppName);
			}
		}

		public void DeleteCredentials()
		{
			var account = AccountStore.Create(Forms.Context).FindAccountsForService(Constants.AppName).FirstOrDefault();
			if (account != null)
			{
				AccountStore.Create(Forms.Context).Delete(account, Constants.AppName);
			}
		}
	}
}
