using System.Collections.Generic;
using System.Threading.Tasks;

using ZenraDor.Entities.Common;

namespace ZenraDor.ViewModels.ListEntitySelectorInterfaces
{
    /// <summary>
    /// Client de l'écran de sélection : il fournit la liste à afficher et reçoit l'élément choisi
    /// </summary>
    public interface IListEntitySelectorClient
    {
        /// <summary>
        /// Donne la collection parmi laquelle choisir
        /// </summary>
        List<BaseEntity> GetCollectionEntity();

        /// <summary>
        /// Fixe la collection parmi laquelle choisir
        /// </summary>
        /// <param name="collectionEntity">La collection</param>
        void SetCollectionEntity(List<BaseEntity> collectionEntity);

        /// <summary>
        /// Reçoit l'élément choisi (null si l'utilisateur est revenu sans choisir)
        /// </summary>
        /// <param name="selectedEntity">L'élément choisi</param>
        Task SetSelectedEntity(BaseEntity selectedEntity);
    }
}
