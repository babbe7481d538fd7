// Stand-in for Acr.UserDialogs (not available here): UserDialogs.Init(Activity) and UserDialogs.Instance, the
// dialogs of the app (a UserDialogsImpl, whose device-facing side is described in UserDialogsImpl.cs).
using System;
using Android.App;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Entry point of the dialogs.
    /// </summary>
    public static class UserDialogs
    {
        #region Fields
        static IUserDialogs instance;
        #endregion

        #region Properties
        /// <summary>
        /// The dialogs of the app, once Init has been called.
        /// </summary>
        public static IUserDialogs Instance
        {
            get
            {
                if (instance == null)
                    throw new InvalidOperationException("[Acr.UserDialogs] You must call UserDialogs.Init(Activity) from your first activity");
                return instance;
            }
            set { instance = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the dialogs over the activity.
        /// </summary>
        public static void Init(Activity activity)
        {
            Instance = new UserDialogsImpl(activity);
        }
        #endregion
    }
}
