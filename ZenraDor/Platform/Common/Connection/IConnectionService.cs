using System.ComponentModel;

namespace ZenraDor.Platform.Common.Connection
{
    /// <summary>
    /// Etat de la connexion au serveur Ellevik, tel que les écrans l'affichent.
    /// Les changements sont signalés par PropertyChanged ("isConnected", "InfoAssociation", "PstInformation", "AddrServeur").
    /// </summary>
    public interface IConnectionService : INotifyPropertyChanged
    {
        /// <summary>
        /// Indique si l'appareil est connecté au serveur
        /// </summary>
        bool IsConnected();

        /// <summary>
        /// Libellé du dernier magasin de connexion
        /// </summary>
        string GetLastName();

        /// <summary>
        /// Poste associé à l'appareil ("Poste code : libellé"), vide si aucun
        /// </summary>
        string GetPosteInfo();
    }
}
