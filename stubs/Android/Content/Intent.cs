// Stand-in for Mono.Android (not available here): Android.Content.Intent, an action with string extras.
using System.Collections.Generic;

namespace Android.Content
{
    /// <summary>
    /// A message: an action and named extras.
    /// </summary>
    public class Intent
    {
        #region Fields
        /// <summary>
        /// Only string extras here; Android's Intent holds other types too.
        /// </summary>
        readonly Dictionary<string, string> dicExtras = new Dictionary<string, string>();
        #endregion

        #region Constructors
        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }
        #endregion

        #region Properties
        public string Action { get; set; }
        #endregion

        #region Extras
        public Intent PutExtra(string name, string value)
        {
            dicExtras[name] = value;
            return this;
        }

        /// <summary>
        /// The extra of that name, or null.
        /// </summary>
        public string GetStringExtra(string name)
        {
            return dicExtras.TryGetValue(name, out var sValue) ? sValue : null;
        }
        #endregion
    }
}
