namespace ZenraDor.Entities.NetworkParameters
{
    using System.Runtime.Serialization;
    using ZenraDor.Entities.Common;
    using ZenraDor.Entities.Magasin;

    /// <summary>
    /// Entity that describes connection information for a configured connection of a server
    /// </summary>
    public class ServerInfo : BaseEntity
    {
        /// <summary>
        /// The setters of this class raise no property-changed notification. Assigning IpAddress or
        /// SelectedMagasin after a view has bound to them will not refresh that view.
        /// </summary>
        private string ipAddress;

        private MagasinEntity selectedMagasin;

        /// <summary>
        /// Initializes a new instance of the ServerInfo class.
        /// </summary>
        public ServerInfo()
        {
            // Both properties start non-null: IpAddress is empty and SelectedMagasin is a fresh
            // default MagasinEntity.
            this.IpAddress = string.Empty;
            this.SelectedMagasin = new MagasinEntity();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerInfo"/> class.
        /// </summary>
        /// <param name="sIpAddress">
        /// The ip address.
        /// </param>
        /// <param name="sCodeMagasin">
        /// The code magasin.
        /// </param>
        /// <param name="sLibelleMagasin">
        /// The libelle magasin.
        /// </param>
        public ServerInfo(string sIpAddress, string sCodeMagasin, string sLibelleMagasin)
        {
            // Null arguments become empty strings, so IpAddress and the store's code and label
            // never start as null.
            if (sIpAddress == null)
            {
                sIpAddress = string.Empty;
            }

            if (sCodeMagasin == null)
            {
                sCodeMagasin = string.Empty;
            }

            if (sLibelleMagasin == null)
            {
                sLibelleMagasin = string.Empty;
            }

            this.ipAddress = sIpAddress;
            this.SelectedMagasin = new MagasinEntity(sCodeMagasin, sLibelleMagasin, string.Empty);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerInfo"/> class.
        /// </summary>
        /// <param name="sIpAddress">
        /// The ip address.
        /// </param>
        /// <param name="meMagasin">
        /// The magasin entity.
        /// </param>
        public ServerInfo(string sIpAddress, MagasinEntity meMagasin)
        {
            if (sIpAddress == null)
            {
                sIpAddress = string.Empty;
            }

            if (meMagasin == null)
            {
                // A null store is replaced by a placeholder with an empty code and the label
                // "invalide". SelectedMagasin is therefore never null after this constructor.
                meMagasin = new MagasinEntity(string.Empty, "invalide", string.Empty);
            }

            this.ipAddress = sIpAddress;
            this.SelectedMagasin = meMagasin;
        }

        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        [DataMember]
        public string IpAddress
        {
            get
            {
                return this.ipAddress;
            }

            set
            {
                if (this.ipAddress != value)
                {
                    this.ipAddress = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected magasin.
        /// </summary>
        [DataMember]
        public MagasinEntity SelectedMagasin
        {
            get
            {
                return this.selectedMagasin;
            }

            set
            {
                if (this.selectedMagasin != value)
                {
                    this.selectedMagasin = value;
                }
            }
        }
    }
}
