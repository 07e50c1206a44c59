using System;
using CYVANO.Gateway.Data.MessagesDb;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// A row of the draft list, as XmlController and the draft table fill it.
    /// </summary>
    public class DraftMessage : CheckableMessage
    {
        public string FileName { get; set; }

        public DateTime DateTime { get; set; }

        public string PacketName { get; set; }

        public string Type { get; set; }

        public string ValidationErrors { get; set; }

        /// <summary>
        /// The header's messageId; PUT /xml changes it together with the XML.
        /// </summary>
        private string userId;
        public string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                SetValue(ref userId, value);
            }
        }

        private string xmlContent;
        public string XmlContent
        {
            get
            {
                return xmlContent;
            }
            set
            {
                SetValue(ref xmlContent, value);
            }
        }

        private YesNoEnum isSent;
        public YesNoEnum IsSent
        {
            get
            {
                return isSent;
            }
            set
            {
                SetValue(ref isSent, value);
            }
        }
    }
}
