/*
 * Provides the single HTTP path behind IRestService, registered with the Xamarin.Forms
 * DependencyService by the assembly attribute. RestExecute joins base, endpoint and parameters
 * into one URI, adds headers and an optional UTF-8 JSON body, and sends the request through a
 * shared HttpClient. It then either deserializes the body into T or throws RestExceptionHandler
 * for status 400 and above.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;

[assembly: Xamarin.Forms.Dependency(typeof(brivaria.ibdfighter.RestService))]
namespace brivaria.ibdfighter
{
    class RestService : IRestService
    {
        /// <summary>
        /// Created once per RestService and reused for every request.
        /// </summary>
        private HttpClient client;

        public RestService()
        {
            client = new HttpClient();
        }

        public async Task<T> RestExecute<T>(
            string href, string endpoint, string parameters, Dictionary<string, string> headers, string content, HttpMethod method)
        {
            // Plain concatenation, so callers supply any '?' or '/' and their own escaping. The
            // Uri constructor throws if the result is not absolute.
            var request = new HttpRequestMessage(method, new Uri(href + endpoint + parameters));

            foreach (KeyValuePair<string, string> kv in headers)
            {
                // Null keys or values become empty strings. Content headers such as Content-Type
                // cannot be added here; Headers.Add throws for them.
                request.Headers.Add(kv.Key ?? "", kv.Value ?? "");
            }

            // Null or empty content sends no body, which the GET calls depend on.
            if (content != null && content.Length > 0)
            {
                request.Content = new StringContent(content, Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response = await client.SendAsync(request);

            string json = await response.Content.ReadAsStringAsync();

            // Below 400 the body is deserialized as T, so 3xx bodies are treated as success.
            if ((int)response.StatusCode >= 400)
            {
                RestException ree = new RestException() { code = 0, httpStatusCode = 0, httpResponse = "", result = "", template = "" };
                ree.httpStatusCode = response.StatusCode;
                ree.httpResponse = response.ReasonPhrase;
                try
                {
                    // An empty or non-JSON body makes this throw, and the empty catch keeps the
                    // defaults. A null result or template also stays empty.
                    RestErrorResponse e = JsonConvert.DeserializeObject<RestErrorResponse>(json);

                    ree.code = e.code;
                    if(e.result != null)
                    {
                        ree.result = e.result;
                    }
                    if (e.template != null)
                    {
                        ree.template = e.template;
                    }
                }
                catch (Exception)
                {
                }
                // The status goes into Data by enum name, for example "NotFound" for 404, beside
                // the parsed code, result and template.
                throw new RestExceptionHandler(response.ReasonPhrase)
                {
                    Data =
                    {
                        {"httpStatusCode", response.StatusCode.ToString() },
                        {"httpResponse", response.ReasonPhrase },
                        {"code", ree.code },
                        {"result", ree.result },
                        {"template", ree.template }
                    }
                };
            }
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
