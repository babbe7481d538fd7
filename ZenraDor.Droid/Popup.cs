using Android.Content;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ZenraDor.Droid
{
    public static class Popup
    {
        internal static event EventHandler OnInitialized;

        internal static bool IsInitialized { get; private set; }

        internal static Context Context { get; private set; }

        public static void Init(Context context)
        {
            //We call this method only to preserve the renderer assemblies.
            //Otherwise the linker will strip our Renderer assemblies, due to the [assembly: ExportRenderer(...)] information.
            //They won't be automatically detected by Xamarin.Forms.Init method.
            //Another way to do this would be to call [Preserve(AllMembers=true)] for each renderer manually...
            LinkAssemblies();

            // Set before raising OnInitialized so subscribers already see Context and
            // IsInitialized.
            Context = context;
            IsInitialized = true;
            OnInitialized?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Sends an information that back button has been pressed
        /// </summary>
        /// <param name="backPressedHandler">Handler which is called when back button has been pressed (CustomPopup stack is empty)</param>
        /// <returns>true, if a popup was open when back button has been pressed</returns>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            ZenraDor.Pages.Controls.CustomPopup lastPage = null;
            var popupNavigationInstance = ZenraDor.Services.PopupNavigation.Instance;
            if (popupNavigationInstance.PopupStack.Count > 0)
            {
                lastPage = popupNavigationInstance.PopupStack.Last();
                // The top popup is closed only when it is not already disappearing and its own
                // back handler did not handle the press; either way the press counts as consumed.
                if (lastPage.DisappearingTransactionTask == null && !lastPage.SendBackButtonPressed())
                {
                    // Removal is queued, so the popup may still be on the stack when this returns.
                    Device.BeginInvokeOnMainThread(async () => await popupNavigationInstance.RemovePageAsync(lastPage, true));
                }
                return true;
            }

            backPressedHandler?.Invoke();

            return false;
        }

        private static void LinkAssemblies()
        {
            // This condition is never true, so these constructors never run; the references only
            // keep the linker from stripping these types.
            if (false.Equals(true))
            {
                new ZenraDor.Droid.Impl.PopupPlatformDroid();
                new ZenraDor.Droid.Renderers.CustomPopupRenderer(null);
            }
        }
    }
}
