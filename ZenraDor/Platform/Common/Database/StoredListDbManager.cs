/*
 * Stores list headers with only the generic create, read, update and delete operations.
 */
using ZenraDor.Entities.StoredList;
using SQLite;

namespace ZenraDor.Platform.Common.Database
{
    public class StoredListDbManager : DbManager<StoredListEntity>
    {
        public StoredListDbManager(SQLiteConnection dbConn) : base(dbConn)
        {

        }
    }
}
