/*
 * Debug screen that lists output items under a header row and lets the user check items and start
 * a return pass. ResetData sets the title and rebuilds the list so that it holds only the header.
 * GetItemOutCmd loads items from the factory on a worker thread and rebuilds the list with the
 * header first. The selection commands toggle IsChecked on non-header rows only. ReturnItemProcess
 * goes over the checked rows and reports four counters in a long toast, shown as an error when any
 * failure was counted.
 */
using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities.DebugReturnControl;
using ZenraDor.Entities.DebugReturnControl.Message;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    /// <summary>
    /// ViewModel utilisée pour faire des tests de retour en pointage de contrôle
    /// </summary>
    public class DebugReturnCtrlViewModel : BaseViewModel
    {
        #region Variable & Const

        /// <summary>
        /// Each list that this class assigns starts with the header row.
        /// </summary>
        private List<OutItem> outItemCollection;
        #endregion

        #region Constructor
        /// <summary>
        /// LastAllCheck starts false, so the first select-all checks every row.
        /// </summary>
        public DebugReturnCtrlViewModel(INavigationMediator navigationItem) : base(navigationItem) { LastAllCheck = false; }
        public DebugReturnCtrlViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService) { LastAllCheck = false; }
        #endregion

        #region Property

        [DataMember]
        public List<OutItem> OutItemCollection
        {
            get { return outItemCollection; }

            set
            {
                if (outItemCollection != value)
                {
                    outItemCollection = value;
                    OnPropertyChanged(nameof(OutItemCollection));
                }
            }
        }

        /// <summary>
        /// Indique le statut du dernier select all
        /// </summary>
        public bool LastAllCheck { get; set; }


        #endregion
        #region Command

        public ICommand GetItemOutCmd { get; set; }

        public ICommand SelectAllCmd { get; set; }

        public ICommand StartReturnCmd { get; set; }

        public ICommand ItemSelectedCmd { get; set; }

        #endregion
        #region Override

        protected override void BindCommands()
        {
            base.BindCommands();
            GetItemOutCmd = new Command(async () =>
            {
                // GetItemOut is synchronous, so StartNew moves it off the UI thread, and the
                // command awaits its completion.
                await Task.Factory.StartNew(GetItemOut);
            });


            SelectAllCmd = new Command(() =>
            {
                // The toggle flips a stored state, not each row's own state: after checking one
                // row by hand, select-all checks all rows, and a second select-all unchecks them
                // all.
                if (OutItemCollection != null && OutItemCollection.Count > 0)
                {
                    LastAllCheck = !LastAllCheck;
                    // Header rows are excluded, so the header is never checked.
                    foreach (OutItem item in OutItemCollection.Where(o => !o.IsHeader))
                    {
                        item.IsChecked = LastAllCheck;
                    }
                }
            });


            StartReturnCmd = new Command(async () =>
            {
                await Task.Factory.StartNew(ReturnItemProcess);
            });
            
            // The parameter is the tapped row.
            ItemSelectedCmd = new Command((object selectedRawItem) =>
            {
                //Récup l'item et le traiter en item header ou non
                OutItem item = selectedRawItem as OutItem;

                // On peut sélectionner uniquement les ITEM non HEADER
                if (!item.IsHeader)
                {
                    // Toggles a single row's check state.
                    item.IsChecked = !item.IsChecked;
                }
            });
        }

        public override void ResetData()
        {
            // This reset sets the title and rebuilds the list; it does not call base.ResetData.
            Title = "Debug Pointage Retour";
            InitOutItemCollection();
        }
        #endregion

        #region function

        /// <summary>
        /// Récupérer l'entête de la liste
        /// </summary>
        private OutItem GetCollectionHeader()
        {
            // The header row carries column labels in the data fields, and IsHeader keeps it out
            // of selection and out of the return pass.
            return new OutItem()
            {
                Ean13 = "Ean13",
                OutDateRaw = "Date sortie",
                IsHeader = true,
                IsChecked = false
            };
        }

        /// <summary>
        /// Initialiser la collection
        /// </summary>
        public void InitOutItemCollection()
        {
            // Emptying the old list in place also empties it for any other holder of that
            // reference.
            if (OutItemCollection != null)
            {
                OutItemCollection.Clear();
            }

            List<OutItem> outItems = new List<OutItem>();

            outItems.Add(GetCollectionHeader());

            // Assigning a new instance raises the change notification for the bound list.
            OutItemCollection = outItems;
        }

        /// <summary>
        /// Récupérer la liste des sorties
        /// </summary>
        private void GetItemOut()
        {
            // Runs on a worker thread started by GetItemOutCmd.
            UserDialogs.Instance.ShowLoading("GetItemOut...");

            DebugReturnCtrlMessageFactory returnCtrlMessageFactory = new DebugReturnCtrlMessageFactory();

            DebugReturnGetMessage resultCollection = returnCtrlMessageFactory.GetOutItem();

            if (returnCtrlMessageFactory.SendProcessOk)
            {
                // The rebuilt list is the header plus the loaded items, and the count in the toast
                // excludes the header.
                UpdateCollectiontAfterLoading(resultCollection.ItemCollection);

                DisplayInfoToaster($"{resultCollection.ItemCollection.Count} élèments chargés");
            }
            else
            {
                DisplayErrorToaster(returnCtrlMessageFactory.ErrorMessage);
            }

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Mettre à jour la collection après chargement
        /// </summary>
        private void UpdateCollectiontAfterLoading(List<OutItem> itemCollection)
        {
            // The header is added first, so it stays at index 0 ahead of the loaded items.
            OutItemCollection.Clear();

            OutItemCollection = new List<OutItem>();

            OutItemCollection.Add(GetCollectionHeader());

            OutItemCollection.AddRange(itemCollection);
        }

        /// <summary>
        /// Gérer les retours
        /// </summary>
        private void ReturnItemProcess()
        {
            UserDialogs.Instance.ShowLoading("Retour en cours...");

            // After ResetData the list holds the header, so its count is 1 and this guard does not
            // fire.
            if (OutItemCollection == null || OutItemCollection.Count == 0)
            {
                DisplayWarningToaster("Aucun élèment chargé");
            }
            else
            {

                int xDiscontrol = 0;// xLoc Mise en x sans pointage contrôle
                int xLoc = 0;       // xLoc
                int okLoc = 0;      // Article Ok
                int NokLoc = 0;     // Article ko

                try
                {
                    ReturnControlMessageFactory returnFactory = new ReturnControlMessageFactory();

                    // Only checked rows are processed, and the header is never checked by these
                    // commands.
                    foreach (OutItem item in OutItemCollection.Where(i => i.IsChecked))
                    {
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception is reported with its message, and the finally block still shows
                    // the counter summary.
                    DisplayErrorToaster(ex.Message);
                }
                finally
                {
                    // For example, OK 3 and KO 1 produce a long error toast, while OK 3 and KO 0
                    // produce a long info toast.
                    string message = $"OK: {okLoc}  ||   KO: {NokLoc}   ||   NoLoc: {xDiscontrol}   ||   xLoc: {xLoc}";

                    if (NokLoc > 0)
                    {
                        DisplayErrorToaster(message, TextConst.TimeToast.Long);
                    }
                    else
                    {
                        DisplayInfoToaster(message, TextConst.TimeToast.Long);
                    }
                }
            }

            // The loading overlay is hidden on both branches, after any summary toast.
            UserDialogs.Instance.HideLoading();
        }



        #endregion

    }
}
