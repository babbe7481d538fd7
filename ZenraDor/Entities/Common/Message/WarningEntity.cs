using System;
using System.Xml.Serialization;

namespace ZenraDor.Entities.Common.Message
{
    /// <summary>
    /// An exception is given with a description and a code if a problem occurs in the server
    /// </summary>
    [XmlType("Warning")]
    public class WarningEntity : BaseEntity
    {
        /// <summary>
        /// The exception code
        /// </summary>
        [XmlElement("numero")]
        public string Code { get; set; }

        /// <summary>
        /// The exception description
        /// </summary>
        [XmlElement("message")]
        public string Message { get; set; }

        /// <summary>
        /// True for any non-empty Code, including whitespace. False for null or empty.
        /// </summary>
        public bool HasCode
        {
            get { return !String.IsNullOrEmpty(this.Code); }
        }

        /// <summary>
        /// Same rule as HasCode: whitespace-only text still counts as a message.
        /// </summary>
        public bool HasMessage
        {
            get { return !String.IsNullOrEmpty(this.Message); }
        }
    }
}
