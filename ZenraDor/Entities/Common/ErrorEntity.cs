/*
 * Error detail read from an XML error element: Code comes from numero and Message from message.
 * The two Has flags treat null and empty text alike as absent.
 */
using System.Xml.Serialization;

namespace ZenraDor.Entities.Common
{
    [XmlTypeAttribute("erreur")]
    public class ErrorEntity : BaseEntity
    {
        [XmlElement("numero")]
        public string Code { get; set; }

        [XmlElement("message")]
        public string Message { get; set; }

        public bool HasErrorCode
        {
            get { return !string.IsNullOrEmpty(Code); }
        }

        public bool HasErrorMessage
        {
            get { return !string.IsNullOrEmpty(Message); }
        }
    }
}
