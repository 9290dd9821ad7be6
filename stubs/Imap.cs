// Stand-in for the nsoftware.IPWorks IMAP component, which no registry here serves: the members
// that src/Program.cs uses, handing the IMAP work on to MailKit.
namespace nsoftware.IPWorks
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using MailKit;
    using MailKit.Net.Imap;
    using MailKit.Security;

    /// <summary>
    /// the same values as MailKit's SecureSocketOptions, which Connect casts them to
    /// </summary>
    public enum ImapSSLStartModes
    {
        sslNone, sslAutomatic, sslImplicit, sslExplicit
    }

    /// <summary>
    /// a leaf part of a message
    /// </summary>
    public class MessagePart
    {
        public string Id, Filename;
        internal UniqueId Uid;
        internal BodyPartBasic Body;
    }

    /// <summary>
    /// saves message parts into files
    /// </summary>
    public class Imap
    {
        public string MailServer, User, Password, RuntimeLicense, Mailbox, MessageSet, LocalFile;
        public int MailPort;
        public bool UIDMode, AutoDecodeParts;
        public ImapSSLStartModes SSLStartMode;
        public readonly List<MessagePart> MessageParts = new List<MessagePart>();
        private readonly ImapClient client = new ImapClient();
        private IMailFolder folder;

        public void Connect()
        {
            client.Connect(MailServer, MailPort, (SecureSocketOptions)SSLStartMode);
            client.Authenticate(User, Password);
        }

        public void SelectMailbox()
        {
            folder = client.GetFolder(Mailbox);
            folder.Open(FolderAccess.ReadWrite);
        }

        /// <summary>
        /// fills MessageParts from the messages whose UID (else sequence number) is in MessageSet
        /// </summary>
        public void FetchMessageInfo()
        {
            MessageParts.Clear();
            IList<IMessageSummary> messages = folder.Fetch(0, -1, MessageSummaryItems.UniqueId | MessageSummaryItems.BodyStructure);
            System.Func<IMessageSummary, uint> number = m => UIDMode ? m.UniqueId.Id : (uint)m.Index + 1;
            uint top = messages.Select(number).DefaultIfEmpty(0u).Max();
            uint[][] ranges = MessageSet.Split(',').Select(item => item.Split(':').Select(e => e == "*" ? top : uint.Parse(e)).ToArray()).ToArray();
            foreach (IMessageSummary message in messages.Where(m => ranges.Any(ends => number(m) >= ends.Min() && number(m) <= ends.Max())))
            {
                foreach (BodyPartBasic body in message.BodyParts)
                {
                    MessageParts.Add(new MessagePart { Id = message.UniqueId + "." + body.PartSpecifier, Filename = body.FileName ?? string.Empty, Uid = message.UniqueId, Body = body });
                }
            }
        }

        /// <summary>
        /// writes a part to LocalFile, if set, decoded if AutoDecodeParts
        /// </summary>
        public void FetchMessagePart(string id)
        {
            MessagePart part = MessageParts.First(p => p.Id == id);
            MimeKit.MimeEntity entity = folder.GetBodyPart(part.Uid, part.Body);
            if (LocalFile != string.Empty)
            {
                using (FileStream file = File.Create(LocalFile))
                {
                    if (AutoDecodeParts && entity is MimeKit.MimePart mime)
                    {
                        mime.Content.DecodeTo(file);
                    }
                    else
                    {
                        entity.WriteTo(file, true);
                    }
                }
            }
        }

        public void Disconnect()
        {
            client.Disconnect(true);
        }
    }
}
