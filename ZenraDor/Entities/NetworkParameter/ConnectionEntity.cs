/*
 * Holds the app's connection settings as a bindable entity that XmlSerializer reads and writes
 * under the type name ConnectionInfos. Each property setter stores the new value and calls
 * OnPropertyChanged with the property's name only when the value differs from the stored one, so
 * assigning the same value again raises nothing. The constructor puts a fresh ServerInfo in place.
 * The store list stays null until something assigns it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Magasin;
using ZenraDor.Entities.NetworkParameters;

namespace ZenraDor.Entities.NetworkParameter
{
    /// <summary>
    /// XmlSerializer uses ConnectionInfos as the type name. Members without an XmlElement of their
    /// own, such as ServerInformations, are written under their property name.
    /// </summary>
    [XmlType("ConnectionInfos")]
    public class ConnectionEntity : BaseEntity
    {
        #region Variable
        ServerInfo serverInformations;
        string dbName;
        int version;
        bool isMagChangeable;
        /// <summary>
        /// Null until a caller or the deserializer assigns it, because no code here creates an
        /// empty list.
        /// </summary>
        List<MagasinEntity> lstMag;
        #endregion

        public ConnectionEntity()
        {
            this.ServerInformations = new ServerInfo();
        }

        #region Property
        [DataMember(Name = "ServerInformations")]
        public ServerInfo ServerInformations
        {
            get { return this.serverInformations; }
            set
            {
                if (this.serverInformations != value)
                {
                    this.serverInformations = value;
                    this.OnPropertyChanged("ServerInformations");
                }
            }
        }

        /// <summary>
        /// Serialized as the element odbc, so the XML name and the property name differ.
        /// </summary>
        [DataMember(Name = "dbName")]
        [XmlElement(ElementName = "odbc")]
        public string DbName
        {
            get
            {
                return this.dbName;
            }
            set
            {
                if (this.dbName != value)
                {
                    this.dbName = value;
                    this.OnPropertyChanged("DbName");
                }
            }
        }

        [DataMember(Name = "Version")]
        [XmlElement(ElementName = "version")]
        public int Version
        {
            get
            {
                return this.version;
            }
            set
            {
                if (this.version != value)
                {
                    this.version = value;
                    this.OnPropertyChanged("Version");
                }
            }
        }

        [DataMember(Name = "IsMagChangeable")]
        [XmlElement(ElementName = "IsMagChangeable")]
        public bool IsMagChangeable
        {
            get
            {
                return this.isMagChangeable;
            }
            set
            {
                if (this.isMagChangeable != value)
                {
                    this.isMagChangeable = value;
                    this.OnPropertyChanged("IsMagChangeable");
                }
            }
        }

        /// <summary>
        /// Wrapped in an LstMag element with one Mag element per store. List does not overload !=,
        /// so only assigning another list raises LstMag. Adding to or removing from the same list
        /// raises nothing here.
        /// </summary>
        [DataMember(Name = "LstMag")]
        [XmlArray("LstMag")]
        [XmlArrayItem("Mag")]
        public List<MagasinEntity> LstMag
        {
            get { return this.lstMag; }
            set
            {
                if (this.lstMag != value)
                {
                    this.lstMag = value;
                    this.OnPropertyChanged("LstMag");
                }
            }
        }
        #endregion
    }
}
