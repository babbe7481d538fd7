using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ZenraDor.Platform.Common.Database
{
    /// <summary>
    /// Gestionnaire d'une table de la base locale
    /// </summary>
    public interface IDbManager<TData>
    {
        /// <summary>
        /// Donne la ligne d'un identifiant local
        /// </summary>
        TData GetById(int id);

        /// <summary>
        /// Donne les lignes qui vérifient un filtre
        /// </summary>
        List<TData> GetAll(Expression<Func<TData, bool>> filter);

        /// <summary>
        /// Enregistre une ligne (mise à jour si elle a un identifiant, ajout sinon)
        /// </summary>
        int SaveData(TData dataObj);

        /// <summary>
        /// Supprime les lignes qui vérifient un filtre
        /// </summary>
        /// <returns>Vrai si toutes ont été supprimées</returns>
        bool DeleteAll(Expression<Func<TData, bool>> filter);
    }
}
