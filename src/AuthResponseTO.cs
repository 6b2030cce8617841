/*
 * Carries a successful login or registration reply: token, name, surname, email and secret.
 */
namespace AgricultureApp
{
    public class AuthResponseTO
    {
        public string Token { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Secret { get; set; }


    }
}
