/*
 * One poste written as a Pst XML element with a code and a label, the label read from the Libelle
 * element. Both setters skip equal strings and otherwise call OnPropertyChanged with the property
 * name written as a literal. A rename must therefore update that literal too.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Poste
{
    [XmlType("Pst")]
    public class PosteEntity : BaseEntity
    {
        #region Attributs
        private string code;
        private string label;
        #endregion

        #region Accessor et Mutator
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

        [DataMember]
        [XmlElement("Libelle")]
        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                if (label != value)
                {
                    label = value;
                    OnPropertyChanged("Label");
                }
            }
        }
        #endregion

        #region Methodes
        #endregion
    }
}
