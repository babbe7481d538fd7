using System.Collections.Generic;
using ZenraDor.Entities.Magasin;

namespace ZenraDor.Classes
{
    /// <summary>
    /// Résultat d'une recherche de stock : les magasins (colonnes) et les produits (lignes)
    /// </summary>
    public class cStock
    {
        #region Constructors

        /// <summary>
        /// Both lists start empty, not null. The order of Magasins sets the meaning of each index
        /// in a product's per-store lists.
        /// </summary>
        public cStock()
        {
            Magasins = new List<MagasinEntity>();
            Produits = new List<cProduit>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Magasins dans l'ordre de la réponse du poste
        /// </summary>
        public List<MagasinEntity> Magasins { get; set; }

        /// <summary>
        /// Produits (un par code, couleur et taille)
        /// </summary>
        public List<cProduit> Produits { get; set; }

        #endregion Properties
    }
}
