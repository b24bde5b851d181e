// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A file attached to an email.
    /// </summary>
    public class EmailAttachment
    {
        public EmailAttachment(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);
    }

    /// <summary>
    /// An email for the mail app to open.
    /// </summary>
    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<string> Cc { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    /// <summary>
    /// Hands an email to the mail app. Here each message is saved in a folder of its own in the
    /// outbox: message.txt with the recipients, subject and body, and a copy of each attachment.
    /// </summary>
    public static class Email
    {
        #region Fields
        private static string _sOutboxDirectory;
        #endregion

        #region Properties
        /// <summary>
        /// Set by a host or a test; unset, it is the environment variable DORVIREN_OUTBOX_DIR, else
        /// "outbox" under FileSystem.DataRoot.
        /// </summary>
        public static string OutboxDirectory
        {
            get
            {
                return FileSystem.Folder(_sOutboxDirectory, "DORVIREN_OUTBOX_DIR", "outbox");
            }
            set
            {
                _sOutboxDirectory = value;
            }
        }

        /// <summary>
        /// The folder of the last message saved, or null.
        /// </summary>
        public static string LastMessageDirectory { get; private set; }
        #endregion

        #region Methods
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            return ComposeAsync(new EmailMessage { Subject = subject, Body = body, To = to?.ToList() });
        }

        public static Task ComposeAsync(EmailMessage message)
        {
            StringBuilder sbText = new StringBuilder();
            sbText.AppendLine("To: " + SavedFolder.Join(message.To));
            sbText.AppendLine("Cc: " + SavedFolder.Join(message.Cc));
            sbText.AppendLine("Subject: " + message.Subject);
            sbText.AppendLine("Attachments: " + SavedFolder.Join(message.Attachments?.Select(a => a.FileName)));
            sbText.AppendLine();
            sbText.Append(message.Body);

            IEnumerable<string> listFiles = message.Attachments?.Select(a => a.FullPath) ?? Enumerable.Empty<string>();
            LastMessageDirectory = SavedFolder.Save(OutboxDirectory, "message.txt", sbText.ToString(), listFiles);
            System.Console.WriteLine("Email: message saved in " + LastMessageDirectory);
            return Task.CompletedTask;
        }
        #endregion
    }
}
