// Stand-in for Xamarin.Auth (not served here): the account store, kept as JSON in a file in the personal folder.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "accounts.json");

        /// <summary>
        /// Here the context is ignored and every store shares one JSON file; on Android,
        /// Xamarin.Auth uses the context to open the app's own keystore file.
        /// </summary>
        public static AccountStore Create(Context context) => new AccountStore();

        /// <summary>
        /// Accounts by service name, in the order they were saved.
        /// </summary>
        static Dictionary<string, List<Account>> Read() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, List<Account>>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, List<Account>>()
            : new Dictionary<string, List<Account>>();

        static void Write(Dictionary<string, List<Account>> accounts) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(accounts));

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (Gate)
                return Read().TryGetValue(serviceId, out var list) ? list : new List<Account>();
        }

        /// <summary>
        /// Replaces the service's account of the same user name.
        /// </summary>
        public void Save(Account account, string serviceId)
        {
            lock (Gate)
            {
                var accounts = Read();
                var list = accounts.TryGetValue(serviceId, out var found) ? found : accounts[serviceId] = new List<Account>();
                list.RemoveAll(a => a.Username == account.Username);
                list.Add(account);
                Write(accounts);
            }
        }

        public void Delete(Account account, string serviceId)
        {
            lock (Gate)
            {
                var accounts = Read();
                if (accounts.TryGetValue(serviceId, out var list) && list.RemoveAll(a => a.Username == account.Username) > 0)
                {
                    Write(accounts);
                }
            }
        }
    }
}
