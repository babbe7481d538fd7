/*
 * Connection request written with root element Ellevik. It adds the shop code as CM and an
 * updtAssoData string to the base post message, and both start null.
 */
namespace ZenraDor.Entities.NetworkParameters.Message
{
    using ZenraDor.Entities.Common.Message;
    using System.Xml.Serialization;

    [XmlRoot("Ellevik")]
    public class ConnectionPostMessage : BasicPostMessageXmlSerializer
    {
        public ConnectionPostMessage()
        {
        }

        /// <summary>
        /// Gets or sets the selected shop code
        /// </summary>
        [XmlElement("CM")]
        public string CodeMag { get; set; }

        [XmlElement("updtAssoData")]
        public string UpdtAssoData { get; set; }
    }
}
