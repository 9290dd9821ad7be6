namespace IMAP_Save_Attachment_Framework
{
    /// <summary>
    /// redirect the attachment stream into a local file
    /// </summary>
    internal class Program
    {
        #region private methods

        /// <summary>
        /// save imap attachment.
        /// </summary>
        /// <param name="args">first param is host, second is user, third is passwd, fourth is the port, fifth is the mailbox, sixth is mlessageset, seventh is directory, eigth is sslstartmode (for example "sslAutomatic")</param>
        private static void Main(string[] args)
        {
           string license = System.Configuration.ConfigurationSettings.AppSettings.Get("License");
            // UIDMode makes the message set in args[5] be read as UIDs, not sequence numbers.
            nsoftware.IPWorks.Imap objIMAP = new nsoftware.IPWorks.Imap
                                                 {
                                                     MailServer = args[0],
                                                     User = args[1],
                                                     Password = args[2],
                                                     RuntimeLicense = license,
                                                     MailPort = int.Parse(args[3]),
                                                     UIDMode = true
                                                 };
            // Any value other than the three listed modes, including a misspelling, falls back to
            // no encryption.
            switch (args[7])
            {
                case "sslAutomatic":
                    objIMAP.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslAutomatic;
                    break;
                case "sslImplicit":
                    objIMAP.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslImplicit;
                    break;
                case "sslExplicit":
                    objIMAP.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslExplicit;
                    break;
                default:
                    objIMAP.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslNone;
                    break;
            }

            objIMAP.Connect();

            objIMAP.Mailbox = args[4];
            objIMAP.SelectMailbox();

            // insert here the messageset of the IMAP messages you want to fetch
            objIMAP.MessageSet = args[5];
            // Fills MessageParts, which the loop below walks.
            objIMAP.FetchMessageInfo();

            foreach (nsoftware.IPWorks.MessagePart part in objIMAP.MessageParts)
            {
                // GetFileName drops any path in the part's filename, so only the final name is
                // joined to the target folder; empty, "." and ".." are then skipped.
                string fileName = System.IO.Path.GetFileName(part.Filename);
                if (fileName != string.Empty && fileName != "." && fileName != "..")
                {
                    // LocalFile is set before each FetchMessagePart so that part is written to its
                    // own file; args[6] is joined by plain concatenation, so the directory must
                    // end with a separator.
                    objIMAP.LocalFile = args[6] + fileName;
                    objIMAP.AutoDecodeParts = true;
                }
                else
                {
                    // Parts without a usable name are still fetched, but with an empty LocalFile
                    // and no decoding, so no file is written for them.
                    objIMAP.LocalFile = string.Empty;
                    objIMAP.AutoDecodeParts = false;
                }

                objIMAP.FetchMessagePart(part.Id);
            }

            objIMAP.Disconnect();
        }

        #endregion private methods
    }
}
