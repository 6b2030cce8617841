/*
 * Carries the email and language code sent with password reset requests.
 */
namespace AgricultureApp
{
    public class ResetPasswordTO
    {
        public string email { get; set; }
        public string lang { get; set; }
    }
}
