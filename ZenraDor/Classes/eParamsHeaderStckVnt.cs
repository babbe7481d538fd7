namespace ZenraDor.Classes
{
    /// <summary>
    /// Informations affichées dans l'en-tête d'un produit de la grille de stock
    /// </summary>
    public enum eParamsHeaderStckVnt
    {
        /// <summary>
        /// Members take the values 0, 1 and 2 in declaration order.
        /// </summary>
        ProductCode,
        ProductLabel,
        ProductColor
    }
}
