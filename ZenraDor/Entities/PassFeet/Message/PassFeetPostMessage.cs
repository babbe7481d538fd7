/*
 * Request message carrying a single code, sent as the Code element under the PassFeet type name.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;
using ZenraDor.Entities.PassFeet.Entity;

namespace ZenraDor.Entities.PassFeet.Message
{
    [XmlType("PassFeet")]
    public class PassFeetPostMessage : BasicPostMessageXmlSerializer
    {
        #region Attributes
        private string code;
        #endregion

        #region Acessors and Mutator
        [DataMember]
        [XmlElement("Code")]
        public string Code
        {
            get { return code; }
            // The setter only stores the value and calls no OnPropertyChanged, unlike the entity
            // classes; the inequality guard just skips redundant assignments.
            set
            {
                if (code != value)
                {
                    code = value;
                }
            }
        }
        #endregion
    }
}
