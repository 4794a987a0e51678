/*
 * Wraps the app's calls to the cloud service. Each method builds an endpoint path, query string,
 * headers and body, then hands them to the injected IRestService; only the version check uses its
 * own HttpClient. Sync, recipe, ingredient and password-change calls send the stored X-User and
 * X-Secret headers from App.storeService, while registration, email check, login and reset send
 * none. Nothing is caught here, so exceptions from the rest service reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class CloudServiceHelper
    {
        /// <summary>
        /// Read once per process from IBDFIGHTER_SERVICE_URL, with a built-in default when it is
        /// unset. Endpoint paths are appended by plain concatenation, so the base needs no trailing
        /// slash.
        /// </summary>
        private static readonly string SERVICE_URL = System.Environment.GetEnvironmentVariable("IBDFIGHTER_SERVICE_URL") ?? "https://api.service.example";
        private const string ENDPOINT_TABLESYNC = "/v3/table-sync/exec";
        private const string ENDPOINT_RECIPES = "/v3/food/recipes";
        private const string ENDPOINT_INGREDIENTS = "/v3/food/ingredients";
        private const string ENDPOINT_PROCESSREGISTRATION = "/v3/login/processRegistration";
        private const string ENDPOINT_CHECKEMAIL = "/v3/login/checkEmail";
        private const string ENDPOINT_LOGINATTEMPT = "/v3/login/loginAttempt";
        private const string ENDPOINT_PASSWORDRESET = "/v3/login/passwordReset";
        private const string ENDPOINT_CHANGEPASSWORD = "/v3/login/changePassword";
        private const string ENDPOINT_CHECKVERSION = "/v3/service/checkVersion";

        /// <summary>
        /// Only the one-argument constructor sets this, and every method except
        /// GetServiceVersionCheck calls through it.
        /// </summary>
        IRestService restService;

        public CloudServiceHelper(IRestService service)
        {
            restService = service;
        }

        /// <summary>
        /// Leaves restService unset, so an instance built this way can only run
        /// GetServiceVersionCheck.
        /// </summary>
        public CloudServiceHelper()
        {
        }

        /// <summary>
        /// Sends the app version, install Guid and launch count as query values and returns the raw
        /// response text. A new HttpClient is created and disposed on each call.
        /// </summary>
        public async Task<string> GetServiceVersionCheck()
        {
            using (var client = new HttpClient())
            {
                return await client.GetStringAsync(SERVICE_URL + ENDPOINT_CHECKVERSION
                  + "?Version=" + Constants.AppVersion
                  + "&Id=" + App.context.InstallGuid.ToString()
                  + "&LaunchCount=" + App.context.LaunchCount.ToString());
            }
        }

        /// <summary>
        /// Passes getSeq as sinceSeq and the install Guid as deviceID. For example, list_drink with
        /// getSeq 42 gives ?tableName=list_drink&amp;sinceSeq=42&amp;deviceID=&lt;guid&gt;. The
        /// JSON array is deserialized into List&lt;T&gt;, so T must match that table's columns.
        /// </summary>
        public async Task<List<T>> GetTableContentAsync<T>(string tableName, string getSeq)
        {
            return await restService.RestExecute<List<T>>(SERVICE_URL, ENDPOINT_TABLESYNC,
                "?tableName=" + tableName + "&sinceSeq=" + getSeq + "&deviceID=" + App.context.InstallGuid.ToString(),
                new Dictionary<string, string>
                {
                    { "X-User", App.storeService.UserGuid },
                    { "X-Secret", App.storeService.UserSecret }
                },
                "", HttpMethod.Get);
        }

        /// <summary>
        /// data goes out as the body unchanged, so it must already be JSON. The SimpleResponse is
        /// discarded, and only an exception signals failure.
        /// </summary>
        public async Task PostTableContentAsync(string tableName, string data)
        {
            await restService.RestExecute<SimpleResponse>(SERVICE_URL, ENDPOINT_TABLESYNC,
                "?tableName=" + tableName,
                new Dictionary<string, string>
                {
                    { "X-User", App.storeService.UserGuid },
                    { "X-Secret", App.storeService.UserSecret }
                },
                data, HttpMethod.Post);
        }

        /// <summary>
        /// query is escaped, so spaces or "&amp;" in a search term stay part of the term.
        /// </summary>
        public async Task<List<Recipe>> GetRecipesAsync(string query)
        {
            // A null query throws ArgumentNullException in Uri.EscapeDataString before any request
            // is sent; an empty query sends ?query= with no value.
            return await restService.RestExecute<List<Recipe>>(SERVICE_URL, ENDPOINT_RECIPES,
                "?query=" + Uri.EscapeDataString(query),
                new Dictionary<string, string>
                {
                    { "X-User", App.storeService.UserGuid },
                    { "X-Secret", App.storeService.UserSecret }
                },
                "", HttpMethod.Get);
        }

        /// <summary>
        /// id becomes a path segment: id 17 gives /v3/food/recipes/17.
        /// </summary>
        public async Task<Recipe> GetRecipesWithIngredientsAsync(string id)
        {
            return await restService.RestExecute<Recipe>(SERVICE_URL, ENDPOINT_RECIPES,
                "/" + id, 
                new Dictionary<string, string>
                {
                    { "X-User", App.storeService.UserGuid },
                    { "X-Secret", App.storeService.UserSecret }
                },
                "", HttpMethod.Get);
        }

        /// <summary>
        /// Same escaped query as GetRecipesAsync, sent to the ingredients endpoint.
        /// </summary>
        public async Task<List<Ingredient>> GetIngredientsAsync(string query)
        {
            return await restService.RestExecute<List<Ingredient>>(SERVICE_URL, ENDPOINT_INGREDIENTS,
                "?query=" + Uri.EscapeDataString(query),
                new Dictionary<string, string>
                {
                    { "X-User", App.storeService.UserGuid },
                    { "X-Secret", App.storeService.UserSecret }
                },
                "", HttpMethod.Get);
        }

        public async Task<int> PostRecipeAsync(Recipe recipe)
        {
            Recipe resp = await restService.RestExecute<Recipe>(SERVICE_URL, ENDPOINT_RECIPES, "",
                new Dictionary<string, string>
                {
                    { "X-User", App.storeService.UserGuid },
                    { "X-Secret", App.storeService.UserSecret }
                },
                JsonConvert.SerializeObject(recipe), HttpMethod.Post);

            // A null deserialized response maps to 0, so 0 also stands for no id returned.
            if (resp == null) return 0;
            return resp.id;
        }

        public async Task<ProcessRegistrationResponse> ProcessRegistrationAsync(string emailAddress, string pwd)
        {
            // Credentials go only in the JSON body, and no X-User or X-Secret header is sent.
            return await restService.RestExecute<ProcessRegistrationResponse>(SERVICE_URL, ENDPOINT_PROCESSREGISTRATION, "",
                new Dictionary<string, string>(){},
                JsonConvert.SerializeObject(new ProcessRegistrationRequest { email=emailAddress, password=pwd }),
                HttpMethod.Post);
        }

        public async Task<CheckEmailResponse> CheckEmailAsync(string emailAddress)
        {
            return await restService.RestExecute<CheckEmailResponse>(SERVICE_URL, ENDPOINT_CHECKEMAIL, "",
                new Dictionary<string, string>(){},
                JsonConvert.SerializeObject(new CheckEmailRequest {email=emailAddress }),
                HttpMethod.Post);
        }

        public async Task<LoginAttemptResponse> LoginAttemptAsync(string emailAddress, string pwd)
        {
            return await restService.RestExecute<LoginAttemptResponse>(SERVICE_URL, ENDPOINT_LOGINATTEMPT, "",
                new Dictionary<string, string>(),
                JsonConvert.SerializeObject(new LoginAttemptRequest { email=emailAddress, password=pwd }),
                HttpMethod.Post);
        }

        public async Task PasswordResetAsync(string emailAddress)
        {
            // Like PostTableContentAsync, this ignores the response and reports failure only
            // through the exception RestExecute throws.
            await restService.RestExecute<SimpleResponse>(SERVICE_URL, ENDPOINT_PASSWORDRESET, "",
                new Dictionary<string, string>(), 
                JsonConvert.SerializeObject(new PasswordResetRequest() { email = emailAddress }),
                HttpMethod.Post);
        }

        public async Task<ChangePasswordResponse> ChangePasswordAsync(string emailAddress, string oldpwd, string newpwd)
        {
            // This call sends both the stored header credentials and the email, old and new
            // password in the body.
            return await restService.RestExecute<ChangePasswordResponse>(SERVICE_URL, ENDPOINT_CHANGEPASSWORD, "",
                new Dictionary<string, string>()
                {
                    { "X-User", App.storeService.UserGuid },
                    { "X-Secret", App.storeService.UserSecret }
                },
                JsonConvert.SerializeObject(new ChangePasswordRequest() { email=emailAddress, password=oldpwd, new_password=newpwd }),
                HttpMethod.Post);
        }        
    }
}
