/*
 * Carries the message and details parsed from a failed server reply.
 */
namespace AgricultureApp
{
    public class FailedResponseTO
    {

        public string Msg { get; set; }

        public string Details { get; set; }

    }
}
