/*
 * Request message for a return. It carries the item being returned as Itm and the previously
 * returned item as PrevItm, both ReturnControlItmEntity values, under the PoiRet type name that
 * ReturnControlEntity also uses. The setters store the reference only when it differs and raise no
 * change notification.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.ReturnControl.Message
{
    [XmlType("PoiRet")]
    public class ReturnControlPostMessage : BasicPostMessageXmlSerializer
    {
        #region Attributes
        private ReturnControlItmEntity itmToReturn;
        private ReturnControlItmEntity previousItemReturned;
        #endregion

        #region Constructor
        public ReturnControlPostMessage()
        {
        }
        #endregion

        #region Acessors and Mutators
        [DataMember]
        [XmlElement("Itm")]
        public ReturnControlItmEntity ItmToReturn
        {
            get
            {
                return itmToReturn;
            }
            set
            {
                if (itmToReturn != value)
                {
                    itmToReturn = value;
                }
            }
        }

        /// <summary>
        /// Either property may be left null; XmlSerializer omits a null element rather than writing
        /// an empty one.
        /// </summary>
        [DataMember]
        [XmlElement("PrevItm")]
        public ReturnControlItmEntity PreviousItemReturned
        {
            get
            {
                return previousItemReturned;
            }
            set
            {
                if (previousItemReturned != value)
                {
                    previousItemReturned = value;
                }
            }
        }
        #endregion
    }
}
