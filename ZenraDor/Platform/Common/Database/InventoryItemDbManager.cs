/*
 * Stores inventory lines, adds up their quantities and bulk-deletes them per parent inventory
 * through raw SQL.
 */
using ZenraDor.Entities.Inventory;
using SQLite;

namespace ZenraDor.Platform.Common.Database
{
    public class InventoryItemDbManager : DbManager<InventoryItemEntity>
    {
        public InventoryItemDbManager(SQLiteConnection dbConn) : base(dbConn)
        {

        }

        public int GetSumOfInventoriedItem(int iIdParent)
        {
            return DbConnection.ExecuteScalar<int>("SELECT SUM(TotalNumber) FROM InventoryItemEntity WHERE IdParent=?", iIdParent);
        }

        public int DeleteAllItems(int iIdParent)
        {
            // Deletes every line of one inventory in a single statement and returns how many rows
            // went.
            return DbConnection.Execute("DELETE FROM InventoryItemEntity WHERE IdParent=?", iIdParent);
        }
    }
}
