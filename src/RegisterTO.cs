/*
 * Carries the name, surname, email and password sent as the registration request body.
 */
namespace AgricultureApp
{
    public class RegisterTO
    {
        public string name { get; set; }
        public string surname { get; set; }
        public string email { get; set; }
        public string password { get; set; }

    }
}
