/*
 * Base for records kept in SQLite and exchanged as XML. It adds an auto-incrementing primary key
 * Id and an EllevikId mapped to the Code_ellevik element, and both raise change notifications
 * through BaseEntity.
 */
using SQLite;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenraDor.Entities.Common
{
    public class BaseDbEntity : BaseEntity
    {
        public BaseDbEntity()
        {
        }

        #region Properties
        [DataMember]
        [XmlElement("Id")]
        [PrimaryKey, AutoIncrement]
        public int Id
        {
            get { return id; }
            // A notification goes out only on a real change, so assigning the current value again
            // raises no event.
            set { if (id != value) { id = value; OnPropertyChanged("Id"); } }
        }

        [DataMember]
        [XmlElement("Code_ellevik")]
        public int EllevikId
        {
            get { return ellevikId; }
            set { if (ellevikId != value) { ellevikId = value; OnPropertyChanged("EllevikId"); } }
        }
        #endregion

        #region Attributes
        int id;
        int ellevikId;
        #endregion
    }
}
