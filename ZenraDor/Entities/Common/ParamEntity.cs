/*
 * One indexed parameter, with XML type param, whose Index and Valeur raise PropertyChanged under
 * their own names when changed.
 */
using System;

using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenraDor.Entities.Common
{
    [XmlTypeAttribute("param")]
    public class ParamEntity : BaseEntity
    {
        [XmlAttribute("Index")]
        int index;
        [DataMember]
        public int Index
        {
            get { return index; }
            // An Index of 0 is the field default, so setting 0 on a fresh instance raises no
            // event.
            set { if (index != value) { index = value; OnPropertyChanged("Index"); } }
        }

        [XmlAttribute("Valeur")]
        string valeur;
        [DataMember]
        public string Valeur 
        {
            get { return valeur; }
            set { if (valeur != value) { valeur = value; OnPropertyChanged("Valeur"); } }
        }
    }
}
