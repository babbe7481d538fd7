/*
 * Holds the XML reply named "AttachEmptyPack". Beyond the fields inherited from BasicGetMessage,
 * it carries a list of post codes, each a "P" item inside "LstPoste", and a list of
 * AttachEmptyPackEntity, each an "FL" item inside "LstFLs".
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.AttachEmptyPack.Entity;
using System.Runtime.Serialization;


namespace ZenraDor.Entities.AttachEmptyPack.Message
{
    [XmlType("AttachEmptyPack")]
    public class AttachEmptyPackGetMessage : BasicGetMessage
    {
        #region Ctors

        /// <summary>
        /// Private do not use attribut empty pack bcz without parameter
        /// </summary>
        private AttachEmptyPackGetMessage()
        {
            // Only lstCodePoste starts as an empty list; listFLs stays null until it is assigned
            // or deserialized.
            this.lstCodePoste = new List<string>();
        }

        #endregion Ctors

        #region Properties                                

        [DataMember]
        [XmlArray("LstPoste"), XmlArrayItem("P")]
        public List<string> lstCodePoste { get; set; }

        [DataMember]
        [XmlArray("LstFLs"), XmlArrayItem("FL")]
        public List<AttachEmptyPackEntity> listFLs { get; set; }
        #endregion Properties            
    }
}
