/*
 * A generic SQLite data-access base that gives each entity type its own table, with lookups,
 * filtered queries, counts, saves and deletes on one shared connection. The constructor creates
 * the table before any query can run, and subclasses reuse the protected connection for their own
 * SQL. SaveData chooses between insert and update by the entity's Id, while the bulk methods each
 * do only one of the two.
 */
using ZenraDor.Entities.Common;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ZenraDor.Platform.Common.Database
{
    public abstract class DbManager<TData> : IDbManager<TData>
        where TData : BaseDbEntity, new()
    {
        protected readonly SQLiteConnection DbConnection;

        public DbManager(SQLiteConnection dbConn)
        {
            this.DbConnection = dbConn;
            // The table for TData is created here if it is missing, so every manager can query its
            // entity right after construction.
            this.DbConnection.CreateTable<TData>();
        }

        public TData GetById(int id)
        {
            // Returns null when no row has this Id.
            return DbConnection.Table<TData>().FirstOrDefault(i => i.Id == id);
        }

        public List<TData> GetAll()
        {
            return DbConnection.Table<TData>().ToList();
        }

        public List<TData> GetAll(Expression<Func<TData, bool>> filter)
        {
            return DbConnection.Table<TData>().Where(filter).ToList();
        }

        public int SaveData(TData dataObj)
        {
            // An Id of 0 or below means the row was never stored, so it is inserted; an Id of 5
            // updates the existing row.
            if (dataObj.Id > 0)
            {
                return this.DbConnection.Update(dataObj);
            }
            else
            {
                return this.DbConnection.Insert(dataObj);
            }
        }

        public int SaveAllData(List<TData> dataObjs)
        {
            // Always inserts, whatever the Ids, so objects already stored would be inserted again
            // here.
            return this.DbConnection.InsertAll(dataObjs);
        }

        public int UpdateAllData(List<TData> dataObjs)
        {
            return this.DbConnection.UpdateAll(dataObjs);
        }

        public int DeleteData(TData dataObj)
        {
            return this.DbConnection.Delete(dataObj);
        }

        /// <summary>
        /// Deletes the matching rows one at a time and stops at the first delete that does not
        /// report exactly one row, returning false; rows deleted before that stay deleted. No match
        /// returns true.
        /// </summary>
        public bool DeleteAll(Expression<Func<TData, bool>> filter)
        {
            bool retour = true;
            foreach (TData objToDelete in GetAll(filter))
            {
                if (DeleteData(objToDelete) != 1)
                {
                    retour = false;
                    break;
                }
            }
            return retour;
        }

        public int DeleteAll()
        {
            return this.DbConnection.DeleteAll<TData>();
        }

        /// <summary>
        /// Virtual so that entities can be looked up by another column, as the inventory manager
        /// does.
        /// </summary>
        public virtual TData GetByEllevikId(int ellevikCode)
        {
            return DbConnection.Table<TData>().FirstOrDefault(i => i.EllevikId == ellevikCode);
        }
        public int Count(Expression<Func<TData, bool>> filter)
        {
            return DbConnection.Table<TData>().Where(filter).Count();
        }

        /// <summary>
        /// Méthode qui permet d'executer une requete SQL personalisée
        /// </summary>
        /// <param name="query">Le query pour le selecte</param>
        /// <param name="args">Les arguments associé au select</param>
        /// <returns></returns>
        public int Execute(string query, params object[] args)
        {
            // Runs raw SQL with positional ? arguments and returns the number of rows affected.
            return DbConnection.Execute(query, args);
        }
    }
}
