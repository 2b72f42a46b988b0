/*
 * Holds the parts of one outgoing mail message: subject, a main recipient, optional copy and
 * blind-copy recipients, body text, attachment strings and an identifier. Every shorter
 * constructor forwards, directly or through another overload, to the ten-argument one, filling
 * omitted parts with empty strings and leaving attachments null, so initialisation changes belong
 * there. The properties are plain read/write wrappers with no validation, so any value, null
 * included, can be set after construction.
 */
namespace ZenvaVia
{
    public class SendMailDescriptor
    {
        private string subject;
        private string destName;
        private string destMail;
        private string ccName;
        private string ccMail;
        private string bccName;
        private string bccMail;
        private string content;
        /// <summary>
        /// Null stands for no attachments in every overload that omits them; the property returns
        /// and stores the caller's array reference itself, so later changes to that array are
        /// visible through this descriptor.
        /// </summary>
        private string[] attachments;
        private string id;

        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }

        public string DestName
        {
            get
            {
                return destName;
            }
            set
            {
                destName = value;
            }
        }

        public string DestMail
        {
            get
            {
                return destMail;
            }
            set
            {
                destMail = value;
            }
        }

        public string CcName
        {
            get
            {
                return ccName;
            }
            set
            {
                ccName = value;
            }
        }

        public string CcMail
        {
            get
            {
                return ccMail;
            }
            set
            {
                ccMail = value;
            }
        }

        public string BccName
        {
            get
            {
                return bccName;
            }
            set
            {
                bccName = value;
            }
        }

        public string BccMail
        {
            get
            {
                return bccMail;
            }
            set
            {
                bccMail = value;
            }
        }

        public string Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
            }
        }

        public string[] Attachments
        {
            get
            {
                return attachments;
            }
            set
            {
                attachments = value;
            }
        }

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// A descriptor built this way returns empty strings, not null, from every text property;
        /// only Attachments starts out null.
        /// </summary>
        public SendMailDescriptor()
        {
            subject = "";
            destName = "";
            destMail = "";

            ccName = "";
            ccMail = "";

            bccName = "";
            bccMail = "";

            content = "";
            attachments = null;
            id = "";
        }

        /// <summary>
        /// The defaults written first are all overwritten by the arguments, so a null argument
        /// leaves that field null; no argument is checked, trimmed or copied.
        /// </summary>
        public SendMailDescriptor(string subject, string destName, string destMail, string ccName, string ccMail, string bccName, string bccMail, string content, string[] attachments, string id)
        {
            this.subject = "";
            this.destName = "";
            this.destMail = "";

            this.ccName = "";
            this.ccMail = "";

            this.bccName = "";
            this.bccMail = "";

            this.content = "";
            this.attachments = null;
            this.id = "";

            this.subject = subject;

            this.destName = destName;
            this.destMail = destMail;

            this.ccName = ccName;
            this.ccMail = ccMail;

            this.bccName = bccName;
            this.bccMail = bccMail;

            this.content = content;
            this.attachments = attachments;

            this.id = id;
        }

        /// <summary>
        /// Leaves out copy and blind-copy recipients by passing empty strings for all four of their
        /// fields.
        /// </summary>
        public SendMailDescriptor(string subject, string destName, string destMail, string content, string[] attachments, string id) : this(subject, destName, destMail, "", "", "", "", content, attachments, id)
        {
        }

        /// <summary>
        /// Takes copy recipients but no blind copy, and sets the id to an empty string.
        /// </summary>
        public SendMailDescriptor(string subject, string destName, string destMail, string ccName, string ccMail, string content, string[] attachments) : this(subject, destName, destMail, ccName, ccMail, "", "", content, attachments, "")
        {
        }

        /// <summary>
        /// Same as the previous overload except that there are no attachments, so Attachments stays
        /// null.
        /// </summary>
        public SendMailDescriptor(string subject, string destName, string destMail, string ccName, string ccMail, string content) : this(subject, destName, destMail, ccName, ccMail, "", "", content, null, "")
        {
        }

        /// <summary>
        /// Reaches the full constructor through the six-argument overload, so copy, blind-copy and
        /// id fields all end up as empty strings.
        /// </summary>
        public SendMailDescriptor(string subject, string destName, string destMail, string content, string[] attachments) : this(subject, destName, destMail, content, attachments, "")
        {
        }

        /// <summary>
        /// For example, new SendMailDescriptor("S", "N", "M", "B") gives Subject S, DestName N,
        /// DestMail M and Content B, empty copy, blind-copy and id fields, and null Attachments.
        /// </summary>
        public SendMailDescriptor(string subject, string destName, string destMail, string content) : this(subject, destName, destMail, "", "", "", "", content, null, "")
        {
        }
    }
}
