/*
 * Base for server responses read from XML: a numeric result code and message from retour and
 * message, plus optional error and warning sub-elements.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.Common
{
    public class BasicGetMessage : BaseEntity
    {
        public BasicGetMessage()
        {
        }

        #region Result code

        // Server Result code
        [XmlElement("retour")]
        public int ResultCode { get; set; }

        [XmlElement("message")]
        public string Message { get; set; }

        #endregion

        #region Error management

        // Error management
        [XmlElement("error")]
        public ErrorEntity ReturnedError { get; set; }

        /// <summary>
        /// True whenever an error element was present, even if its code and message are empty; the
        /// CityCollection and CountryCollection checks also require a non-empty Code.
        /// </summary>
        public bool HasError
        {
            get { return ReturnedError != null; }
        }

        #endregion

        #region Warning management

        // Warning management
        [XmlElement("Warning")]
        public WarningEntity ReturnedWarning { get; set; }

        public bool HasWarning
        {
            get { return ReturnedWarning != null; }
        }

        #endregion
    }
}
