namespace ZenraDor.Entities.WelcomeCustomer
{
    /// <summary>
    /// Type d'une ligne de la recherche d'accueil client (valeur de la balise ItemType)
    /// </summary>
    public enum BookingType
    {
        /// <summary>
        /// Numbers must match the ItemType element, since RawType casts them directly.
        /// </summary>
        None = 0,
        Customer = 1,
        BookingEllevik = 2,
        BookingWeb = 3
    }
}
