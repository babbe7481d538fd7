namespace ZenraDor.Entities.Inventory.Enum
{
    /// <summary>
    /// Type d'un inventaire : vente ou location, les codes Ellevik (VPS, VRC, VZO, LPO, LIN) et la ligne d'en-tête
    /// </summary>
    public enum InventoryType
    {
        /// <summary>
        /// CurrentInventoryType maps the code members to Sale or Rent on read.
        /// </summary>
        Unknown,
        Sale,
        Rent,
        Header,
        VPS,
        VRC,
        VZO,
        LPO,
        LIN
    }
}
