/*
 * Stores inventory headers and looks them up by their Code column, either alone or together with a
 * store code and a server id.
 */
using ZenraDor.Entities.Inventory;
using SQLite;
using System.Linq;

namespace ZenraDor.Platform.Common.Database
{
    public class InventoryDbManager : DbManager<InventoryEntity>
    {        
        public InventoryDbManager(SQLiteConnection dbConn) : base(dbConn)
        {

        }

        /// <summary>
        /// Matches on Code instead of EllevikId and returns null when nothing matches.
        /// </summary>
        public override InventoryEntity GetByEllevikId(int ellevikCode)
        {
            return DbConnection.Table<InventoryEntity>().FirstOrDefault(i => i.Code == ellevikCode);            
        }

        /// <summary>
        /// Adding CodeMag and ServerId keeps inventories with the same code but from other stores
        /// or servers apart.
        /// </summary>
        public InventoryEntity GetByEllevikId(int ellevikCode, string rcsCodeMag, string rcsServerId)
        {
            return DbConnection.Table<InventoryEntity>().FirstOrDefault(i => i.Code == ellevikCode 
                                                            &&  i.CodeMag == rcsCodeMag 
                                                            && i.ServerId == rcsServerId);
        }        
    }
}
