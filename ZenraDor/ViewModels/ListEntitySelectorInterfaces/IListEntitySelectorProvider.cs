namespace ZenraDor.ViewModels.ListEntitySelectorInterfaces
{
    /// <summary>
    /// Ecran de sélection : il affiche la collection d'un client et lui rend l'élément choisi
    /// </summary>
    public interface IListEntitySelectorProvider
    {
        /// <summary>
        /// Fixe le client de la sélection et charge sa collection
        /// </summary>
        /// <param name="client">Le client de la sélection</param>
        void SetClient(IListEntitySelectorClient client);
    }
}
