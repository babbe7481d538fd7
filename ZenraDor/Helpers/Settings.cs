using Plugin.Settings;

namespace ZenraDor.Helpers
{
    /// <summary>
    /// Paramètres de l'application conservés sur l'appareil.
    /// Les temps d'attente sont en millisecondes.
    /// </summary>
    public static class Settings
    {
        #region Clés et valeurs par défaut

        /// <summary>
        /// These strings are the keys stored on the device; renaming one loses the value already
        /// saved.
        /// </summary>
        private const string IpDernierPosteKey = "IpDernierPoste";
        private const string LibelleDernierMagKey = "LibelleDernierMag";
        private const string CodeDernierMagKey = "CodeDernierMag";
        private const string NomDernierPosteKey = "NomDernierPoste";
        private const string EllevikServerIdKey = "EllevikServerId";
        private const string CurrentModeKey = "CurrentMode";

        private const string SocketNbTentativeConnectionKey = "SocketNbTentativeConnection";
        private const string SocketTimeOutConnectionKey = "SocketTimeOutConnection";
        private const string TempsAttenteConnexionRapideKey = "TempsAttenteConnexionRapide";
        private const string SocketNbTentativeKey = "SocketNbTentative";
        private const string TempsAttenteConnexionKey = "TempsAttenteConnexion";
        private const string SocketTimeOut1Key = "SocketTimeOut1";
        private const string SocketTimeOut2Key = "SocketTimeOut2";
        private const string SocketTimeOutLoadInventoryKey = "SocketTimeOutLoadInventory";
        private const string SocketTimeOutSyncInventoryKey = "SocketTimeOutSyncInventory";

        /// <summary>
        /// Defaults apply until a value is stored under the key; the TCP settings have no setter
        /// here.
        /// </summary>
        private const int iSocketNbTentativeConnectionDefaut = 2;
        private const int iSocketTimeOutConnectionDefaut = 5000;
        private const int iTempsAttenteConnexionRapideDefaut = 2000;
        private const int iSocketNbTentativeDefaut = 3;
        private const int iTempsAttenteConnexionDefaut = 5000;
        /// <summary>
        /// 15000 ms to get the start of the reply, then 5000 ms for the rest.
        /// </summary>
        private const int iSocketTimeOut1Defaut = 15000;
        private const int iSocketTimeOut2Defaut = 5000;
        /// <summary>
        /// Inventory load and sync wait 60000 ms, four times SocketTimeOut1, for longer replies.
        /// </summary>
        private const int iSocketTimeOutLoadInventoryDefaut = 60000;
        private const int iSocketTimeOutSyncInventoryDefaut = 60000;

        #endregion

        #region Serveur et magasin

        /// <summary>
        /// Adresse ip du dernier serveur Ellevik
        /// </summary>
        public static string IpDernierPoste
        {
            // Empty string until a value has been saved.
            get { return CrossSettings.Current.GetValueOrDefault(IpDernierPosteKey, string.Empty); }
            set { CrossSettings.Current.AddOrUpdateValue(IpDernierPosteKey, value); }
        }

        /// <summary>
        /// Libellé du dernier magasin de connexion
        /// </summary>
        public static string LibelleDernierMag
        {
            get { return CrossSettings.Current.GetValueOrDefault(LibelleDernierMagKey, string.Empty); }
            set { CrossSettings.Current.AddOrUpdateValue(LibelleDernierMagKey, value); }
        }

        /// <summary>
        /// Code du dernier magasin de connexion
        /// </summary>
        public static string CodeDernierMag
        {
            get { return CrossSettings.Current.GetValueOrDefault(CodeDernierMagKey, string.Empty); }
            set { CrossSettings.Current.AddOrUpdateValue(CodeDernierMagKey, value); }
        }

        /// <summary>
        /// Nom du dernier serveur
        /// </summary>
        public static string NomDernierPoste
        {
            // Read only here: empty string until the key holds a value.
            get { return CrossSettings.Current.GetValueOrDefault(NomDernierPosteKey, string.Empty); }
        }

        /// <summary>
        /// Identifiant du serveur Ellevik
        /// </summary>
        public static string EllevikServerId
        {
            get { return CrossSettings.Current.GetValueOrDefault(EllevikServerIdKey, string.Empty); }
            set { CrossSettings.Current.AddOrUpdateValue(EllevikServerIdKey, value); }
        }

        /// <summary>
        /// Mode du Pocket (Skiman par défaut)
        /// </summary>
        public static PocketMode CurrentMode
        {
            // Stored as an int. Any stored number is cast back without a check, so an unknown
            // number gives an unnamed PocketMode.
            get { return (PocketMode)CrossSettings.Current.GetValueOrDefault(CurrentModeKey, (int)PocketMode.Skiman); }
            set { CrossSettings.Current.AddOrUpdateValue(CurrentModeKey, (int)value); }
        }

        #endregion

        #region Temps d'attente des échanges TCP

        /// <summary>
        /// Nombre de tentatives de connexion pour les messages de connexion
        /// </summary>
        public static int SocketNbTentativeConnection
        {
            // 2 attempts for connection messages, against SocketNbTentative's 3 for others.
            get { return CrossSettings.Current.GetValueOrDefault(SocketNbTentativeConnectionKey, iSocketNbTentativeConnectionDefaut); }
        }

        /// <summary>
        /// Attente de la réponse pour les messages de connexion (ms)
        /// </summary>
        public static int SocketTimeOutConnection
        {
            get { return CrossSettings.Current.GetValueOrDefault(SocketTimeOutConnectionKey, iSocketTimeOutConnectionDefaut); }
        }

        /// <summary>
        /// Attente courte de l'établissement de la connexion (ms)
        /// </summary>
        public static int TempsAttenteConnexionRapide
        {
            get { return CrossSettings.Current.GetValueOrDefault(TempsAttenteConnexionRapideKey, iTempsAttenteConnexionRapideDefaut); }
        }

        /// <summary>
        /// Nombre de tentatives de connexion
        /// </summary>
        public static int SocketNbTentative
        {
            get { return CrossSettings.Current.GetValueOrDefault(SocketNbTentativeKey, iSocketNbTentativeDefaut); }
        }

        /// <summary>
        /// Attente de l'établissement de la connexion (ms)
        /// </summary>
        public static int TempsAttenteConnexion
        {
            get { return CrossSettings.Current.GetValueOrDefault(TempsAttenteConnexionKey, iTempsAttenteConnexionDefaut); }
        }

        /// <summary>
        /// Attente du début de la réponse (ms)
        /// </summary>
        public static int SocketTimeOut1
        {
            get { return CrossSettings.Current.GetValueOrDefault(SocketTimeOut1Key, iSocketTimeOut1Defaut); }
        }

        /// <summary>
        /// Attente de la suite de la réponse (ms)
        /// </summary>
        public static int SocketTimeOut2
        {
            get { return CrossSettings.Current.GetValueOrDefault(SocketTimeOut2Key, iSocketTimeOut2Defaut); }
        }

        /// <summary>
        /// Attente de la réponse au chargement d'un inventaire (ms)
        /// </summary>
        public static int SocketTimeOutLoadInventory
        {
            get { return CrossSettings.Current.GetValueOrDefault(SocketTimeOutLoadInventoryKey, iSocketTimeOutLoadInventoryDefaut); }
        }

        /// <summary>
        /// Attente de la réponse à la synchronisation d'un inventaire (ms)
        /// </summary>
        public static int SocketTimeOutSyncInventory
        {
            get { return CrossSettings.Current.GetValueOrDefault(SocketTimeOutSyncInventoryKey, iSocketTimeOutSyncInventoryDefaut); }
        }

        #endregion
    }
}
