/*
 * Request body holding only the email for a password reset.
 */
using Newtonsoft.Json;

namespace brivaria.ibdfighter
{
    public class PasswordResetRequest
    {
        public string email { get; set; }
    }
}
