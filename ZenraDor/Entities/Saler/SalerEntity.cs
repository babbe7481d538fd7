/*
 * One saler as a Saler XML element, with name, surname, code and an IsPwdNeeded flag. On a change
 * only, each setter stores the value and calls OnPropertyChanged with the property name written as
 * a literal. Renaming a property therefore means updating that literal as well.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Saler
{
    [XmlType("Saler")]
    public class SalerEntity : BaseEntity
    {
        #region Attributs
        private string name;
        private string surname;
        private string code;
        private bool isPwdNeeded;
        #endregion

        #region Accessor et Mutator
        [DataMember]
        [XmlElement("Name")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [DataMember]
        [XmlElement("Surname")]
        public string Surname
        {
            get
            {
                return surname;
            }

            set
            {
                if (surname != value)
                {
                    surname = value;
                    OnPropertyChanged("Surname");
                }
            }
        }

        /// <summary>
        /// Code is a string compared by value, so receiving an equal code again raises no
        /// notification.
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
        #endregion

        #region Methodes
        #endregion

        /// <summary>
        /// Defaults to false when the IsPwdNeeded element is absent; it is only a flag, and this
        /// class neither checks nor holds a password.
        /// </summary>
        [DataMember]
        [XmlElement("IsPwdNeeded")]
        public bool IsPwdNeeded
        {
            get
            {
                return isPwdNeeded;
            }

            set
            {
                if (isPwdNeeded != value)
                {
                    isPwdNeeded = value;
                    OnPropertyChanged("IsPwdNeeded");
                }
            }
        }
    }
}
