/*
 * Declares the services the shared code calls without implementing them here: a base URL lookup,
 * stored credentials, device model and version, a generic REST call, an SQLite connection and text
 * file storage.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite;

namespace brivaria.ibdfighter
{
	public interface IBaseUrl
	{
		string Get();
	}

	public interface ICredentialsService
	{

		string UserGuid { get; }
		string UserSecret { get; }
		string UserEmail { get; }

		void SaveCredentials (string userName, string password, string email);
		void DeleteCredentials ();
	}

    public interface IPlatformInfo
    {
        string GetModel();
        string GetVersion();
    }

    public interface IRestService
    {
        Task<T> RestExecute<T>(string href, string endpoint, string parameters, Dictionary<string, string> headers, string content, HttpMethod method);
    }

	public interface ISQLite 
	{
		SQLiteConnection GetConnection();
	}

	public interface ISaveAndLoad
	{
		Task SaveTextAsync(string filename, string text);

		Task<string> LoadTextAsync(string filename);

		/// <summary>
		/// Unlike the save and load calls, this check is synchronous and returns its answer
		/// directly.
		/// </summary>
		bool FileExists(string filename);

	}

}
