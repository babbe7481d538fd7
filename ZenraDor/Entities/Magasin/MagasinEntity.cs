/*
 * Shop record read from Mag XML, with Code, Libelle and Actif as plain strings and no change
 * notification. The default constructor sets all three to empty strings, and the other stores its
 * arguments unchanged, null included.
 */
namespace ZenraDor.Entities.Magasin
{
    using ZenraDor.Entities.Common;
    using System.Xml.Serialization;

    [XmlType("Mag")]
    public class MagasinEntity : BaseEntity
    {
        public MagasinEntity()
        {
            Code = string.Empty;
            Libelle = string.Empty;
            Actif = string.Empty;
        }

        /// <summary>
        /// The parameter names match the properties, so the this. prefix is what makes these
        /// assignments reach the properties.
        /// </summary>
        public MagasinEntity(string Code, string Libelle, string Actif)
        {
            this.Code = Code;
            this.Libelle = Libelle;
            this.Actif = Actif;
        }

        /// <summary>
        /// Code Magasin
        /// </summary>
        [XmlElement("Code")]
        public string Code { get; set; }

        [XmlElement("Libelle")]
        public string Libelle { get; set; }

        [XmlElement("Actif")]
        public string Actif { get; set; }
    }
}
