/*
 * Carries the single new password sent by change and update calls.
 */
namespace AgricultureApp
{
    public class UpdatePasswordTO
    {
        

        public string password { get; set; }

        
    }
}
