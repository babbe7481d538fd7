/*
 * Pack part of a Detail. It holds the category code, a numeric index, a duration, a per-category
 * index and an exit code, each read from the element named in its attribute. Both int properties
 * stay at 0 when their element is missing. The string properties stay null in that case, and every
 * setter skips notification for an unchanged value.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.AttachEmptyPackDetail.Entity
{
    [XmlType("Pack")]
    public class AttachEmptyPackDetailPackEntity : BaseEntity
    {
        private string categoryCode;
        [XmlElement("CategCode")]
        [DataMember]
        public string CategoryCode
        {
            get
            { return categoryCode; }
            set
            {
                if (categoryCode == value)
                    return;

                categoryCode = value;
                OnPropertyChanged("CategoryCode");
            }
        }

        private int indice;
        /// <summary>
        /// The XML element is "Ind", while the post message sends this kind of index under
        /// "PackInd". The two names are not interchangeable.
        /// </summary>
        [XmlElement("Ind")]
        [DataMember]
        public int Indice
        {
            get
            { return indice; }
            set
            {
                if (indice == value)
                    return;

                indice = value;
                OnPropertyChanged("Indice");
            }
        }

        private string duration;
        /// <summary>
        /// The duration is kept as raw text, with no unit or format enforced here.
        /// </summary>
        [XmlElement("Duration")]
        [DataMember]
        public string Duration
        {
            get
            { return duration; }
            set
            {
                if (duration == value)
                    return;

                duration = value;
                OnPropertyChanged("Duration");
            }
        }

        private int indicCodeCat;
        /// <summary>
        /// Here the element is "IndiceCodeCat", but the post message uses "IndCodeCat" for its
        /// matching field.
        /// </summary>
        [XmlElement("IndiceCodeCat")]
        [DataMember]
        public int IndiceCodeCat
        {
            get { return indicCodeCat; }
            set
            {
                if (indicCodeCat == value)
                    return;

                indicCodeCat = value;
                OnPropertyChanged("IndiceCodeCat");
            }
        }

        private string codeSortie;
        [XmlElement("CodeSortie")]
        [DataMember]
        public string CodeSortie
        {
            get { return codeSortie; }
            set
            {
                if (codeSortie == value)
                    return;

                codeSortie = value;
                OnPropertyChanged("CodeSortie");
            }
        }
    }
}
