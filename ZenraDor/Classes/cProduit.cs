using System.Collections.Generic;

namespace ZenraDor.Classes
{
    /// <summary>
    /// Produit d'une recherche de stock, avec ses valeurs par magasin (dans l'ordre des magasins)
    /// </summary>
    public class cProduit
    {
        #region Constructors

        /// <summary>
        /// Leaves every list null.
        /// </summary>
        public cProduit()
        {
        }

        /// <summary>
        /// Produit lu dans la réponse du poste
        /// </summary>
        /// <param name="ean">code barre du produit</param>
        /// <param name="code">code produit</param>
        /// <param name="libelle">libellé du produit</param>
        /// <param name="couleur">couleur</param>
        /// <param name="taille">taille</param>
        /// <param name="stks">stock par magasin</param>
        /// <param name="vnts">ventes par magasin</param>
        /// <param name="rsts">reste à livrer par magasin</param>
        /// <param name="pvTtc">prix de vente TTC par magasin</param>
        public cProduit(string ean, string code, string libelle, string couleur, string taille, List<string> stks, List<string> vnts, List<string> rsts, List<string> pvTtc)
        {
            // The lists are stored, not copied, so later changes made by the caller show here.
            // Index i of Stks, Vnts, Rsts and PvTtc refers to the same store, the i-th entry of
            // cStock.Magasins.
            CodeBarre = ean;
            Code = code;
            Libelle = libelle;
            Couleur = couleur;
            Taille = taille;
            Stks = stks;
            Vnts = vnts;
            Rsts = rsts;
            PvTtc = pvTtc;
        }

        #endregion Constructors

        #region Properties

        public string CodeBarre { get; set; }

        public string Code { get; set; }

        public string Libelle { get; set; }

        public string Couleur { get; set; }

        public string Taille { get; set; }

        /// <summary>
        /// Values stay as text from the reply and must be parsed before any arithmetic.
        /// </summary>
        public List<string> Stks { get; set; }

        public List<string> Vnts { get; set; }

        public List<string> Rsts { get; set; }

        public List<string> PvTtc { get; set; }

        #endregion Properties
    }
}
