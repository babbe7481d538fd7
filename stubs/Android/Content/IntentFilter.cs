// Stand-in for Mono.Android (not available here): Android.Content.IntentFilter (actions).
using System.Collections.Generic;

namespace Android.Content
{
    /// <summary>
    /// The intents a receiver wants: their actions.
    /// </summary>
    public class IntentFilter
    {
        #region Fields
        readonly List<string> lstActions = new List<string>();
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
            // Duplicates kept; Android adds each action once.
            lstActions.Add(action);
        }

        public bool HasAction(string action)
        {
            return lstActions.Contains(action);
        }
        #endregion
    }
}
