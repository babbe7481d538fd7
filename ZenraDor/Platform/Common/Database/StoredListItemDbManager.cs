/*
 * Stores list lines and adds up their TotalNumber per parent list.
 */
using ZenraDor.Entities.StoredList;
using SQLite;

namespace ZenraDor.Platform.Common.Database
{
    public class StoredListItemDbManager : DbManager<StoredListItemEntity>
    {
        public StoredListItemDbManager(SQLiteConnection dbConn) : base(dbConn)
        {

        }

        public int GetSumOfAddedItem(int IdList)
        {
            // The parent column here is ParentId, not the IdParent used by inventory lines.
            return DbConnection.ExecuteScalar<int>("SELECT SUM(TotalNumber) FROM StoredListItemEntity WHERE ParentId=?", IdList);
        }
    }
}
