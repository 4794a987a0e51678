/*
 * Registration request with email and password, answered by a reply carrying a guid and secret.
 */
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class ProcessRegistrationRequest
    {
        public string email { get; set; }
        public string password { get; set; }
    }

    public class ProcessRegistrationResponse
    {
        public string guid { get; set; }
        public string secret { get; set; }
    }
}
