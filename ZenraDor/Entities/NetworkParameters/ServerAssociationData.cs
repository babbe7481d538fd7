/*
 * Plain XML data object for the AssociationData element, holding four strings. Two of them map to
 * element names that differ from their C# names: CodeDevice and LibellePoste. It has no base class
 * and raises no change notifications.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.NetworkParameters
{
    [XmlType("AssociationData")]
    public class ServerAssociationData
    {
        #region Accessors and mutators
        [XmlElement("Centrale")]
        public string Centrale { get; set; }

        [XmlElement("CodeDevice")]
        public string CodeDeviceServer { get; set; }

        [XmlElement("CodePoste")]
        public string CodePoste { get; set; }

        [XmlElement("LibellePoste")]
        public string LabelPoste { get; set; }

        #endregion
    }
}
