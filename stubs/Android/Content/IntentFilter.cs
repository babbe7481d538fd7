// Stand-in for Mono.Android (not available here): Android.Content.IntentFilter (actions and categories).
using System.Collections.Generic;

namespace Android.Content
{
    /// <summary>
    /// The intents a receiver wants: their actions (and categories).
    /// </summary>
    public class IntentFilter
    {
        #region Fields
        readonly List<string> lstActions = new List<string>();
        readonly List<string> lstCategories = new List<string>();
        #endregion

        #region Constructors
        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }
        #endregion

        #region Methods
        public void AddAction(string action)
        {
            lstActions.Add(action);
        }

        public void AddCategory(string category)
        {
            lstCategories.Add(category);
        }

        public bool HasAction(string action)
        {
            return lstActions.Contains(action);
        }

        public bool HasCategory(string category)
        {
            return lstCategories.Contains(category);
        }
        #endregion
    }
}
