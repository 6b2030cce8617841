/*
 * Carries an id and a token sent as the social login body.
 */
namespace AgricultureApp
{
    public class SocialAuthTO
    {

        public string id { get; set; }
        public string authtoken { get; set; }

    }
}
