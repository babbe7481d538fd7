/*
 * Carries stored lists and their items as two flat collections for a list synchronisation
 * exchange. The shared base holds both collections, and the get and post messages add the reply
 * status or the request action respectively.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.StoredList
{
    public class ListCollectionBaseMessage : BaseEntity
    {
        /// <summary>
        /// Both collections start empty rather than null, so code can add to them or count them
        /// right after construction.
        /// </summary>
        public ListCollectionBaseMessage()
        {
            ListCollection = new List<StoredListEntity>();
            ItemCollection = new List<StoredListItemEntity>();
        }

        /// <summary>
        /// Each list is serialised as a ListEntity element inside a Lists wrapper, and each item as
        /// an ItemEntity inside Items. Items are not nested under their list in this message.
        /// </summary>
        [XmlArray("Lists")]
        [XmlArrayItem("ListEntity")]
        public List<StoredListEntity> ListCollection { get; set; }

        [XmlArray("Items")]
        [XmlArrayItem("ItemEntity")]
        public List<StoredListItemEntity> ItemCollection { get; set; }
    }

    [XmlTypeAttribute("ReturnSynchroLists")]
    public class ListCollectionGetMessage : ListCollectionBaseMessage
    {
        /// <summary>
        /// Integer status of the synchronisation reply, read from retour; Message holds the
        /// accompanying text.
        /// </summary>
        [XmlElement("retour")]
        public int ResultCode { get; set; }
        [XmlElement("message")]
        public string Message { get; set; }
    }
}
