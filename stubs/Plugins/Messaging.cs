// Stand-in for the Plugin.Messaging package, which NuGet does not serve. There is no mail client
// here: the stand-in client prints each message it is handed (each recipient, subject, body,
// attachments) on standard output, where the user reads it.
using System;
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public IEmailTask EmailMessenger { get; } = new PrintingEmailTask();
    }

    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(string to, string subject, string message);
        void SendEmail(IEmailMessage email);
    }

    public interface IEmailMessage
    {
        IList<string> Recipients { get; }
        string Subject { get; }
        string Message { get; }
        IList<string> Attachments { get; }
    }

    class EmailMessage : IEmailMessage
    {
        public IList<string> Recipients { get; } = new List<string>();
        public string Subject { get; set; } = "";
        public string Message { get; set; } = "";
        public IList<string> Attachments { get; } = new List<string>();
    }

    public class EmailMessageBuilder
    {
        readonly EmailMessage email = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            email.Recipients.Add(to);
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            email.Subject = subject;
            return this;
        }

        public EmailMessageBuilder Body(string body)
        {
            email.Message = body;
            return this;
        }

        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            email.Attachments.Add(filePath + " (" + contentType + ")");
            return this;
        }

        public IEmailMessage Build() => email;
    }

    class PrintingEmailTask : IEmailTask
    {
        /// <summary>
        /// Always true here; the plugin reports whether the device can send mail.
        /// </summary>
        public bool CanSendEmail => true;

        public void SendEmail(string to, string subject, string message) =>
            SendEmail(new EmailMessageBuilder().To(to).Subject(subject).Body(message).Build());

        /// <summary>
        /// Prints the message instead of opening the device's mail composer as the plugin does, so
        /// nothing is sent.
        /// </summary>
        public void SendEmail(IEmailMessage email)
        {
            Console.WriteLine("== MAIL CLIENT ==");
            foreach (var recipient in email.Recipients)
                Console.WriteLine("To: " + recipient);
            Console.WriteLine("Subject: " + email.Subject);
            Console.WriteLine("Body:");
            Console.WriteLine(email.Message);
            foreach (var attachment in email.Attachments)
                Console.WriteLine("Attachment: " + attachment);
            Console.WriteLine("== END MAIL ==");
        }
    }
}
