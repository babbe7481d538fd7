/*
 * Shop part of a caretaking record: a code and a flag read from the "SameMag" element, each
 * raising a change notification when its value changes.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;


namespace ZenraDor.Entities.Caretaking.Entity
{   
    public class CaretakingMagasin : BaseEntity
    {
        #region Members

        private string code;
        private bool isSameMag;

        #endregion Members
      
        #region Properties   

        /// <summary>
        /// Stays null until it is set or read from the "Code" element.
        /// </summary>
        [DataMember]
        [XmlElement("Code")]       
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                if (code != value)
                {
                    code = value;

                    OnPropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// Serialized as xs:boolean, so XmlSerializer accepts "true", "false", "1" or "0"; a
        /// missing element leaves false.
        /// </summary>
        [DataMember]
        [XmlElement("SameMag")]
        public bool IsSameMag
        {
            get
            {
                return isSameMag;
            }
            set
            {
                if (isSameMag != value)
                {
                    isSameMag = value;

                    OnPropertyChanged("IsSameMag");
                }
            }
        }

        #endregion Properties
    }
}
