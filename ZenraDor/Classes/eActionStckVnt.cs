namespace ZenraDor.Classes
{
    /// <summary>
    /// Action demandée au poste pour la recherche de stock (message VntStk)
    /// </summary>
    public enum eActionStckVnt
    {
        /// <summary>
        /// None is 0, the default value of an unset field of this type.
        /// </summary>
        None,
        GetStock,
        GetCousin
    }
}
