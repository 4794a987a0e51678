/*
 * Request carrying an email to check, and a reply holding a status string.
 */
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class CheckEmailRequest
    {
        public string email { get; set; }
    }

    public class CheckEmailResponse
    {
        public string status { get; set; }
    }
}
