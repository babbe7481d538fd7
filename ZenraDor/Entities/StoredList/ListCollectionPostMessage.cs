/*
 * Request form of the list synchronisation message, adding the action name as an XML attribute on
 * the root.
 */
using System.Xml.Serialization;

namespace ZenraDor.Entities.StoredList
{
    [XmlTypeAttribute("SynchronizeLists")]
    public class ListCollectionPostMessage : ListCollectionBaseMessage
    {
        [XmlAttribute("action")]
        public string ActionName { get; set; }
    }
}
