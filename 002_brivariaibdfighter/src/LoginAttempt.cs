/*
 * Login request with email and password; the reply returns a guid and a secret string.
 */
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class LoginAttemptRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }

    public class LoginAttemptResponse
    {
        public string guid { get; set; }
        public string secret { get; set; }
    }
}
