/*
 * Carries the email and password serialized as the login request body.
 */
namespace AgricultureApp
{
    public class AuthTO
    {

        public string email { get; set; }
        public string password { get; set; }

    }
}
