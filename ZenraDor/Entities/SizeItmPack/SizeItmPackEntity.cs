/*
 * Describes one item of the size lookup: code, label, category, size and sole length as strings,
 * plus a numeric association index. XmlSerializer maps Tag to Lib, Size to Taille and ShoeSize to
 * LgSemelle. Code and Categ keep their own names, and AssociationIndex is written under its
 * property name. The string setters notify only when the text differs.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.SizeItmPack
{
    public class SizeItmPackEntity : BaseEntity
    {
        #region Variable
        string code;
        string tag;
        string categ;
        /// <summary>
        /// Sizes are kept as text, so values such as 42 or 264 are never parsed, range-checked or
        /// compared numerically here.
        /// </summary>
        string size;
        string shoeSize;
        long associationIndex;
        #endregion

        #region Property
        /// <summary>
        /// Code article
        /// </summary>
        [DataMember(Name = "Code")]
        [XmlElement(ElementName = "Code")]
        public string Code
        {
            get { return this.code; }
            set
            {
                if (this.code != value)
                {
                    this.code = value;
                    OnPropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// Libelle article
        /// </summary>
        [DataMember(Name = "Tag")]
        [XmlElement(ElementName = "Lib")]
        public string Tag
        {
            get { return this.tag; }
            set
            {
                if (this.tag != value)
                {
                    this.tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }

        /// <summary>
        /// Catégorie article
        /// </summary>
        [DataMember(Name = "Categ")]
        [XmlElement(ElementName = "Categ")]
        public string Categ
        {
            get { return this.categ; }
            set
            {
                if (this.categ != value)
                {
                    this.categ = value;
                    OnPropertyChanged("Categ");
                }
            }
        }

        /// <summary>
        /// Taille de l'article (ex: 42)
        /// </summary>
        [DataMember(Name = "Size")]
        [XmlElement(ElementName = "Taille")]
        public string Size
        {
            get { return this.size; }
            set
            {
                if (this.size != value)
                {
                    this.size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// Taille de la semelle (ex: 264)
        /// </summary>
        [DataMember(Name = "ShoeSize")]
        [XmlElement(ElementName = "LgSemelle")]
        public string ShoeSize
        {
            get { return this.shoeSize; }
            set
            {
                if (this.shoeSize != value)
                {
                    this.shoeSize = value;
                    OnPropertyChanged("ShoeSize");
                }
            }
        }

        /// <summary>
        /// Stores the value without comparing it or calling OnPropertyChanged, so a view bound to
        /// it is not told when it changes.
        /// </summary>
        [DataMember(Name = "AssociationIndex")]
        public long AssociationIndex
        {
            get { return this.associationIndex; }
            set
            {
                this.associationIndex = value;
            }
        }
        #endregion
    }
}
