/*
 * Request and reply shapes for changing a password: email plus old and new password in, a guid and
 * secret back.
 */
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class ChangePasswordRequest
    {
        public string email { get; set; }
        public string password { get; set; }
        public string new_password { get; set; }
    }

    public class ChangePasswordResponse
    {
        public string guid { get; set; }
        public string secret { get; set; }
    }
}
