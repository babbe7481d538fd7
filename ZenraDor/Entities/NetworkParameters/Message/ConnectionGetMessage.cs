namespace ZenraDor.Entities.NetworkParameters.Message
{
    using ZenraDor.Entities.Common;
    using ZenraDor.Entities.NetworkParameter;
    using System.Xml.Serialization;

    /// <summary>
    /// IsSameServer is an XML boolean, so only true, false, 1 or 0 deserialize. IsPstNotAllowed and
    /// ServerId stay as the text sent.
    /// </summary>
    [XmlType("ConnectionMessage")]
    public class ConnectionGetMessage : BasicGetMessage
    {
        /// <summary>
        /// Element ConnectionInfos; null when the reply omits it, as is AssociationData.
        /// </summary>
        [XmlElement("ConnectionInfos")]
        public ConnectionEntity connInfos { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the server is the same of the synchronization batch
        /// </summary>
        [XmlElement("IsSameServer")]
        public bool IsSameServer { get; set; }

        /// <summary>
        /// Gets or sets the server id
        /// </summary>
        [XmlElement("ServerId")]
        public string ServerId { get; set; }

        /// <summary>
        /// Is the selected server really allowed for PSTs?
        /// </summary>
        [XmlElement("PstNotAllowed")]
        public string IsPstNotAllowed { get; set; }

        /// <summary>
        /// Get association data for the collector
        /// </summary>
        [XmlElement("AssociationData")]
        public ServerAssociationData AssociationData { get; set; }
    }
}
