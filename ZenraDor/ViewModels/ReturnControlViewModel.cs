/*
 * Drives a screen where scanned, camera-read or typed item codes are recorded as returns. Each
 * code goes through ControlItemCmd to ReturnItemProcess, which sends it to
 * ReturnControlMessageFactory on a background task. A successful result is inserted under a fixed
 * header row in ReturnedItemList and remembered in PreviousReturnedItem, which is sent with the
 * next code. When a code sits on several rent sheets, the sheets are stored for the
 * IListEntitySelectorClient members and navigation moves on; the chosen sheet comes back through
 * SetSelectedEntity and is confirmed by LinkRentSheetOnItem. SelectedItem is shared by the pop-up
 * menu, cancellation and rent-sheet linking, so these steps assume it stays unchanged while they
 * run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.ReturnControl;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Platform.Common.MessageFactory;
using ZenraDor.ViewModels.ListEntitySelectorInterfaces;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    public class ReturnControlViewModel : ConnectedMenuViewModel, IListEntitySelectorClient
    {
        #region ViewModel Data
        /// <summary>
        /// Holds the icon for the mode the user can switch to: "Keyboard.png" while scanning,
        /// "Barcode.png" while typing, as set by OnScanModeChanged and ResetData.
        /// </summary>
        private string scanModeBtnIcon;
        /// <summary>
        /// Manual and scan input are kept opposite to each other by OnScanModeChanged, so the two
        /// flags never both hold true after a toggle.
        /// </summary>
        private bool isManualInputActivated;
        private bool isScanInputActivated;
        private string inputItemCode;
        private ObservableCollection<ReturnControlEntity> returnedItemList;
        private ReturnControlEntity selectedItem;
        /// <summary>
        /// Item of the last return that succeeded; ReturnItemProcess passes it to AddReturnedItem
        /// with the next code, and a cancelled return clears it only when it is that same object.
        /// </summary>
        private ReturnControlItmEntity previousReturnedItem;
        #endregion ViewModel Data

        #region ViewModel Data Binding

        [DataMember]
        public string ScanModeBtnIcon
        {
            get { return scanModeBtnIcon; }
            set
            {
                if(scanModeBtnIcon != value)
                {
                    scanModeBtnIcon = value;
                    OnPropertyChanged(nameof(ScanModeBtnIcon));
                }
            }
        }

        [DataMember]
        public bool IsManualInputActivated
        {
            get { return isManualInputActivated; }
            set
            {
                if (isManualInputActivated != value)
                {
                    isManualInputActivated = value;
                    OnPropertyChanged(nameof(IsManualInputActivated));
                }
            }
        }

        [DataMember]
        public bool IsScanInputActivated
        {
            get { return isScanInputActivated; }
            set
            {
                if (isScanInputActivated != value)
                {
                    isScanInputActivated = value;
                    OnPropertyChanged(nameof(IsScanInputActivated));
                }
            }
        }

        [DataMember]
        public string InputItemCode
        {
            get { return inputItemCode; }
            set
            {
                if (inputItemCode != value)
                {
                    inputItemCode = value;
                    OnPropertyChanged(nameof(InputItemCode));
                }
            }
        }

        [DataMember]
        public ObservableCollection<ReturnControlEntity> ReturnedItemList
        {
            get { return returnedItemList; }
            set
            {
                if (returnedItemList != value)
                {
                    returnedItemList = value;
                    OnPropertyChanged(nameof(ReturnedItemList));
                }
            }
        }

        [DataMember]
        public ReturnControlEntity SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        [DataMember]
        public ReturnControlItmEntity PreviousReturnedItem
        {
            get { return previousReturnedItem; }
            set
            {
                 previousReturnedItem = value;
                 OnPropertyChanged(nameof(PreviousReturnedItem));
            }
        }
        public Entry ManualInputEntry { get; internal set; }


        public ICommand ControlItemCmd { get; set; }
        public ICommand ChangeScanModeCmd { get; set; }
        public ICommand PopUpMenuCmd { get; set;}
        public ICommand ShowDetailsToUserCmd { get; set;}
        public ICommand StartCameraCmd { get; set; }
        #endregion ViewModel Data Binding

        #region Constructor
        public ReturnControlViewModel(INavigationMediator navigationItem) : base(navigationItem)
        {
            ResetData();
        }

        public ReturnControlViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService)
        {
            ResetData();
        }
        #endregion Constructor

        #region Command
        /// <summary>
        /// Builds every command. The scan and keyboard entry points both end up in ControlItemCmd,
        /// and the list-row actions go through PopUpMenuCmd.
        /// </summary>
        protected override void BindCommands()
        {
            base.BindCommands();

            // Tapping the title toggles the input mode, but only while scan input is active, so
            // the title can switch to manual entry and cannot switch back.
            TitleTapedCommand = new Command(
                                            execute: () =>
                                            {
                                                OnScanModeChanged();
                                            },
                                            canExecute: () =>
                                            {
                                                return IsScanInputActivated;
                                            }
                                            );

            // Going back clears the list and all tracked state first, so a later visit starts with
            // only the header row.
            NavigateBackwardCmd = new Command(execute: () =>
                                        {
                                            ResetData();
                                            Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                                        });

            ChangeScanModeCmd = new Command(execute: () =>
                                            {
                                                OnScanModeChanged();
                                            });

            // A code typed in manual mode flips the screen back to scan mode before it is
            // processed, and OnScanModeChanged then leaves InputItemCode as typed. Codes that
            // arrive while scanning keep the mode unchanged.
            ControlItemCmd = new Command<string>(execute: async (string sCode) =>
                                                {
                                                    if (IsManualInputActivated)
                                                    {
                                                        OnScanModeChanged();
                                                    }
                                                    await ReturnItemProcess(sCode);
                                                });

            // Builds one text from the comment and the not-returned items and shows it in a single
            // dialog. For example, a comment "abîmé" plus one item with empty Prenom, Code "A1"
            // and Categ "B" gives the comment block followed by "- A1 B". The fallback text shows
            // only when both parts are empty.
            ShowDetailsToUserCmd = new Command<ReturnControlEntity>(execute: async (ReturnControlEntity returnedItemEntity) =>
                                                                    {
                                                                        string sMessage = "";

                                                                        if (!String.IsNullOrEmpty(returnedItemEntity.Comment))
                                                                        {
                                                                            sMessage += "Commentaire sur l'aticle :\n" + returnedItemEntity.Comment + "\n\n";
                                                                        }

                                                                        if(returnedItemEntity.LstItmNotReturned != null && returnedItemEntity.LstItmNotReturned.Count > 0)
                                                                        {
                                                                            sMessage += "Articles non retournés : \n";
                                                                            foreach (ReturnControlItmNotReturned itmNotReturned in returnedItemEntity.LstItmNotReturned)
                                                                            {
                                                                                // The dash replacing an empty first name is written
                                                                                // back into the entity, so the change stays on the
                                                                                // list item after the dialog closes.
                                                                                if(String.IsNullOrEmpty(itmNotReturned.Prenom))
                                                                                {
                                                                                    itmNotReturned.Prenom = "-";
                                                                                }
                                                                                sMessage += itmNotReturned.Prenom + " " + itmNotReturned.Code + " " + itmNotReturned.Categ + "\n";
                                                                            }
                                                                        }

                                                                        if(String.IsNullOrEmpty(sMessage))
                                                                        {
                                                                            sMessage = "Aucun détails sur l'article";
                                                                        }
                                                                        await DisplayMessageToUser("Détails", sMessage);

                                                                    },
                                                                    canExecute: (ReturnControlEntity returnedItemEntity) =>
                                                                    {
                                                                        return (returnedItemEntity != null
                                                                                && (!String.IsNullOrEmpty(returnedItemEntity.Comment) ||
                                                                                   (returnedItemEntity.LstItmNotReturned != null && returnedItemEntity.LstItmNotReturned.Count > 0))
                                                                                );
                                                                    }
                                                                    );
            
            // The current selection is cleared on every tap. The header row, or a null argument,
            // leaves nothing selected and opens no menu.
            PopUpMenuCmd = new Command<ReturnControlEntity>(execute: async (ReturnControlEntity returnItemSelected) =>
                                    {
                                        UnselectControlledItem();
                                        if (returnItemSelected != null && !returnItemSelected.IsHeader)
                                        {
                                            SelectedItem = returnItemSelected;
                                            await ShowItempPopUpMenu();
                                        }
                                    });

            StartCameraCmd = new Command(execute: () =>
                                         {
                                             Navigator.NotifyNavigation(NavigationCommand.PopupCameraPage, this);
                                         });
        }

        #endregion Command

        #region ViewModel Logic

        /// <summary>
        /// Empties the old collection before replacing it, then puts the header entity at index 0;
        /// AddReturnItemInList relies on that slot always being taken.
        /// </summary>
        private void InitReturnedItemList()
        {
			if (ReturnedItemList != null)
			{
                ReturnedItemList.Clear();
			}

            ReturnedItemList = new ObservableCollection<ReturnControlEntity>();
            ReturnedItemList.Add(GetReturnControlHeader());
        }

        /// <summary>
        /// The header is an ordinary ReturnControlEntity whose text fields hold column titles and
        /// whose IsHeader flag is set. Those titles are not numbers, so the header must never pass
        /// through AddReturnItemInList.
        /// </summary>
        private ReturnControlEntity GetReturnControlHeader()
        {
            return new ReturnControlEntity()
            {
                Item = new ReturnControlItmEntity() { Code = "Code" },
                ItemName = "Libellé",
                ItemCategory = "Catég.",
                ItemSize = "Taille",
                RentedItemCount = "Lou.",
                PaidItemCount = "Payé",
                ReturnedItemCount = "Ret.",
                LeftItemCount = "Reste",
                PostIt = "",
                Comment = "",
                CustomerFullName = "Client",
                StartGradientColor = Color.FromHex("C3C3C3"),
                EndGradientColor = Color.FromHex("D9D9D9"),
                ItmPaidImgSrc = "",
                IsItmPaidVisible = false,
                IsHeader = true
            };
        }

        /// <summary>
        /// Shows the comment in an alert only when there is one, and the returned task finishes
        /// when the user closes it. With no comment the task completes at once.
        /// </summary>
        private async Task ShowCommentToUser(ReturnControlEntity returnedItemEntity)
		{
            if (!String.IsNullOrEmpty(returnedItemEntity.Comment))
            {
                AlertConfig ackConf = new AlertConfig();
                ackConf.Title = "Commentaire sur l'article";
                ackConf.Message = returnedItemEntity.Comment;
                ackConf.OkText = "OK";
                await UserDialogs.Instance.AlertAsync(ackConf);
            }
		}

		/// <summary>
		/// Lists each not-returned item on its own line as first name, code and category, and shows
		/// nothing for a null or empty list.
		/// </summary>
		private async Task ShowItmsNotReturnedToUser(List<ReturnControlItmNotReturned> lItmsNotReturned)
		{
            string sMessage = string.Empty;
			if (lItmsNotReturned != null && lItmsNotReturned.Count > 0)
			{
				foreach(ReturnControlItmNotReturned itmNotRet in lItmsNotReturned)
				{
					sMessage += itmNotRet.Prenom + " " + itmNotRet.Code + " " + itmNotRet.Categ + "\n";
				}

				AlertConfig ackConf = new AlertConfig();
				ackConf.Title = "Articles non retournés";
				ackConf.Message = sMessage;
				ackConf.OkText = "OK";
				await UserDialogs.Instance.AlertAsync(ackConf);
			}
		}

        /// <summary>
        /// Builds the action sheet from the selected row. Cancelling the return is always listed;
        /// details and the post-it appear only when the row has them. The choice is matched by its
        /// button text, and "Retour" or a dismissed sheet gives no match, so nothing happens.
        /// </summary>
        private async Task ShowItempPopUpMenu()
        {
            string sUserChoice = null;
            string sCancelReturned = "Annuler le retour de l'article";
            string sDisplayDetails = "Afficher détails";
            string sDisplayPostIt = "Afficher le Post it de la FL";
            var buttonActionList = new List<string>();
            buttonActionList.Add(sCancelReturned);
            if (ShowDetailsToUserCmd.CanExecute(SelectedItem))
            { buttonActionList.Add(sDisplayDetails); }
            if (!String.IsNullOrEmpty(SelectedItem.PostIt))
            { buttonActionList.Add(sDisplayPostIt); }

            sUserChoice = await UserDialogs.Instance.ActionSheetAsync(
                                                                                  title: "Choisissez une action",
                                                                                  cancel: "Retour",
                                                                                  destructive: null,
                                                                                  cancelToken: CancellationToken.None,
                                                                                  buttons: buttonActionList.ToArray()
                                                                                  );

            if (!string.IsNullOrEmpty(sUserChoice))
            {
                if (sUserChoice == sCancelReturned)
                {
                    // Not awaited: the confirmation works through a callback, so the menu returns
                    // before the user answers.
                    AskUserForDelete();
                }
                else if (sUserChoice == sDisplayDetails)
                {
                    // The details command is fired from a pool thread, and the Task.Run finishes
                    // once Execute has returned, even if the dialog is still open.
                    await Task.Run(() =>
                    {
                        ShowDetailsToUserCmd.Execute(SelectedItem);
                    });
                }
                else if (sUserChoice == sDisplayPostIt)
                {
					await DisplayMessageToUser("Post It", SelectedItem.PostIt);
                }
            }
        }

        /// <summary>
        /// Hardware scans and camera reads follow the same path: the code is shown in the entry,
        /// then handled as if it had been submitted.
        /// </summary>
        protected override void OnReadScan(string readString)
        {
            InputItemCode = readString;
            ControlItemCmd.Execute(readString);
        }

        public override void OnReadCamera(string readString)
        {
            InputItemCode = readString;
            ControlItemCmd.Execute(readString);
        }

        /// <summary>
        /// Clearing InputItemCode only when entering manual mode leaves the last scanned code
        /// visible after switching back to scanning.
        /// </summary>
        private void OnScanModeChanged()
        {
            IsManualInputActivated = !IsManualInputActivated;

            if (IsManualInputActivated)
            {
                IsScanInputActivated = false;
                InputItemCode = string.Empty;
                ScanModeBtnIcon = "Barcode.png";
            }
            else
            {
                IsScanInputActivated = true;
                ScanModeBtnIcon = "Keyboard.png";
            }
        }

        /// <summary>
        /// Runs the factory call on a pool thread while the loading dialog is up. It checks
        /// transport success first, then a null reply, then HasError, then HasSeveralRentSheet,
        /// then a missing Item, so an error reply is reported even if it also names several sheets.
        /// HideLoading is the last step, so an exception thrown earlier leaves the loading dialog
        /// shown.
        /// </summary>
        private async Task ReturnItemProcess(string sCode)
        {
            UserDialogs.Instance.ShowLoading("Retour en cours...");
            var factory = new ReturnControlMessageFactory();

			// Sends the code together with the previous successful item; on the first scan after
			// ResetData that item is null.
			ReturnControlEntity returnedItem = await Task.Run(() => factory.AddReturnedItem(sCode, PreviousReturnedItem));

            if (factory.SendProcessOk)
            {
                if (returnedItem != null)
                {
                    if (returnedItem.HasError)
                    {
                        // The server message is used when present, and the error code is always
                        // appended so the toaster never has only an empty text.
                        if (!String.IsNullOrEmpty(returnedItem.ReturnedError.Message))
                        {
                            DisplayErrorToaster(returnedItem.ReturnedError.Message + " : Code " + returnedItem.ReturnedError.Code);
                        }
                        else {
                            DisplayErrorToaster("Erreur durant le retour de l'article : Code " + returnedItem.ReturnedError.Code);
                        }
                    }
                    else if(returnedItem.HasSeveralRentSheet)
                    {
						DisplayWarningToaster("Article présent sur plusieurs fiches de location");
                        // Collection and navigation changes are marshalled to the main thread;
                        // once the await is over, this method is not guaranteed to still be on it.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            List<BaseEntity> collectionEntity = new List<BaseEntity>();
                            // foreach casts each RentSheets element to RentSheetEntity, so an
                            // element of any other BaseEntity type would throw
                            // InvalidCastException here.
                            foreach (RentSheetEntity rentSheet in returnedItem.RentSheets)
                            {
                                collectionEntity.Add(rentSheet);
                            }
                            SetCollectionEntity(collectionEntity);

                            // The unconfirmed result becomes the selection and gets the scanned
                            // code, so LinkRentSheetOnItem can later send that item with the
                            // chosen sheet. Nothing is added to the list until then.
                            SelectedItem = returnedItem;
                            if (SelectedItem.Item == null)
                            {
                                SelectedItem.Item = new ReturnControlItmEntity();
                            }
                            SelectedItem.Item.Code = sCode;
                            // Navigation passes this view model, which exposes the stored sheets
                            // through GetCollectionEntity and receives the choice through
                            // SetSelectedEntity.
                            Navigator.NotifyNavigation(NavigationCommand.GoNext, this);
                        });
                    }
                    else if (returnedItem.Item != null)
                    {
                        if (returnedItem.HasWarning)
                        {
                            DisplayWarningToaster(returnedItem.WarningMessage);
                        }
                        else
                        {
                            DisplayInfoToaster("Article " + returnedItem.Item.Code + " retourné");
                        }
                        // The row is added first and the item is tracked after, so
                        // PreviousReturnedItem changes only after the list has been updated.
                        await AddReturnItemInList(returnedItem);
                        KeepTrackReturnedItm(returnedItem);
                    }
                    else
                    {
                        DisplayErrorToaster("Le message provenant de Ellevik est vide, avez vous une version adaptée ?");
                    }
                }
                else
                {
                    DisplayErrorToaster("Le message provenant de Ellevik est vide, avez vous une version adaptée ?");
                }
            }
            else
            {
                DisplayErrorToaster(factory.ErrorMessage);
            }
            UserDialogs.Instance.HideLoading();
        }

		/// <summary>
		/// Confirms a return after a rent sheet was picked. It clears the candidate sheets, then
		/// sends SelectedItem.Item, which holds both the scanned code and the chosen RentSheet.
		/// Unlike ReturnItemProcess, a reply counts as usable when it has an Item or an error, and
		/// it clears the selection before hiding the loading dialog.
		/// </summary>
		private async Task LinkRentSheetOnItem()
		{
            UserDialogs.Instance.ShowLoading("Retour en cours...");
            // SelectedItem must be non-null here; SetSelectedEntity creates one when none exists
            // before calling this method.
            SelectedItem.RentSheets = null;

            var factory = new ReturnControlMessageFactory();
            ReturnControlEntity returnedItem = await Task.Run(() => factory.AddReturnedItemConfirm(SelectedItem.Item));

            if (factory.SendProcessOk)
            {
                if (returnedItem != null && (returnedItem.Item != null || returnedItem.HasError))
                {
                    if (returnedItem.HasError)
                    {
                        if (!String.IsNullOrEmpty(returnedItem.ReturnedError.Message))
                        {
                            DisplayErrorToaster(returnedItem.ReturnedError.Message + " : Code " + returnedItem.ReturnedError.Code);
                        }
                        else
                        {
                            DisplayErrorToaster("Erreur durant le retour de l'article : Code " + returnedItem.ReturnedError.Code);
                        }
                    }

                    else
                    {
                        if (returnedItem.HasWarning)
                        {
                            DisplayWarningToaster(returnedItem.WarningMessage);
                        }
                        else
                        {
                            DisplayInfoToaster("Article " + returnedItem.Item.Code + " retourné");
                        }
                        await AddReturnItemInList(returnedItem);
                        KeepTrackReturnedItm(returnedItem);
                    }
                }
                else
				{
					DisplayErrorToaster("Le message provenant de Ellevik est vide, avez vous une version adaptée ?");
				}
			}
			else
			{
                // The factory's error text is appended only when it has one, so the toaster always
                // carries at least the fixed prefix.
                DisplayErrorToaster("Erreur  de com entre avec Ellevik durant le retour de l'article" + (String.IsNullOrEmpty(factory.ErrorMessage) ? "" : ": " + factory.ErrorMessage));
            }

            UnselectControlledItem();
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Sets a row's look from its counts and ItemColorCode. The counts are compared as strings,
        /// so "3" and "03" count as different. Rented "3" and returned "2" give a plain white row;
        /// equal counts pick gradient colours, and for codes 0 and 2 also a visible thumb image.
        /// Any other code gives white.
        /// </summary>
        private void UpdateItemBackground(ReturnControlEntity returnEntity)
        {
            // Traitement couleur ligne
            if (returnEntity.RentedItemCount != returnEntity.ReturnedItemCount)
            {
                returnEntity.StartGradientColor = returnEntity.EndGradientColor = Color.White;
            }
            else
            {
                switch (returnEntity.ItemColorCode)
                {
                    case 0:
                        {
                            returnEntity.IsItmPaidVisible = true;
                            returnEntity.StartGradientColor = Color.FromHex("F35B61");
                            returnEntity.EndGradientColor = Color.FromHex("FD666E");
                            returnEntity.ItmPaidImgSrc = "ThumbDownNoCircleGrey40.png";
                            break;
                        }
                    case 1:
                        {
                            returnEntity.IsItmPaidVisible = false;
                            returnEntity.StartGradientColor = Color.FromHex("EB9A2F");
                            returnEntity.EndGradientColor = Color.FromHex("FFB84D");
                            returnEntity.ItmPaidImgSrc = "";
                            break;
                        }
                    case 2:
                        {
                            returnEntity.IsItmPaidVisible = true;
                            returnEntity.StartGradientColor = Color.FromHex("1ECC82");
                            returnEntity.EndGradientColor = Color.FromHex("00CC66");
                            returnEntity.ItmPaidImgSrc = "ThumbUpNoCircleGrey40.png";
                            break;
                        }
                    default:
                        {
                            // IsItmPaidVisible and ItmPaidImgSrc are left unchanged on this path,
                            // so they keep whatever the reply set.
                            returnEntity.StartGradientColor = returnEntity.EndGradientColor = Color.White;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Starts the comment alert before changing the list, so it opens while the row is being
        /// added, and awaits it last. The caller therefore goes on to KeepTrackReturnedItm only
        /// after the user dismisses the comment.
        /// </summary>
        private async Task AddReturnItemInList(ReturnControlEntity returnedItem)
        {
            Task taskComment = ShowCommentToUser(returnedItem);
            // The counts are numeric strings. Convert.ToInt32 turns a null string into 0 and
            // throws FormatException on anything that is not a number. For example, rented "5" and
            // returned "2" give a LeftItemCount of "3".
            int iLeft = Convert.ToInt32(returnedItem.RentedItemCount) - Convert.ToInt32(returnedItem.ReturnedItemCount);
            returnedItem.LeftItemCount = iLeft.ToString();
            UpdateItemBackground(returnedItem);
            // Index 1 keeps the header at position 0 and puts the newest return at the top of the
            // data rows.
            ReturnedItemList.Insert(1, returnedItem);
            await taskComment;
        }

        /// <summary>
        /// Restores scan mode and clears the selection and the previous item before rebuilding the
        /// list with only the header; both constructors and the back command rely on this.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            Title = "Pointage de retour";
            ScanModeBtnIcon = "Keyboard.png";
            IsManualInputActivated = false;
            IsScanInputActivated = true;
            SelectedItem = null;
            PreviousReturnedItem = null;
            InitReturnedItemList();
        }

        public void InitializeData()
        {
            ResetData();
        }


        private void UnselectControlledItem()
        {
            SelectedItem = null;
        }

        /// <summary>
        /// Cancels the selected return only after the user confirms, doing the factory call on a
        /// pool thread. SelectedItem is read on that thread at several points, so it must stay set
        /// until the final reset queued at the end.
        /// </summary>
        private void AskUserForDelete()
        {
            string title = "Pointage de retour";
            string message = "Voulez-vous annuler ce retour ?";
            UserDialogs.Instance.Confirm(new ConfirmConfig()
            {
                Title = title,
                Message = message,
                OkText = "Annuler ce retour",
                CancelText = "Retour",
                OnAction = (bool deleteItem) =>
                {
                    if (deleteItem)
					{
						Task.Run(() =>
						{
							var factory = new ReturnControlMessageFactory();

							// SelectedItem is read here without a null check, so a selection
							// cleared before the callback runs would throw inside the task.
							ReturnControlEntity result = factory.CancelReturn(SelectedItem.Item);

							if (factory.SendProcessOk)
							{
								if (result != null)
								{
									if (result.HasError)
									{
										if (!String.IsNullOrEmpty(result.ReturnedError.Message))
										{
											DisplayErrorToaster(result.ReturnedError.Message + " : Code " + result.ReturnedError.Code);
										}
										else
										{
											DisplayErrorToaster("Erreur durant l'annulation du retour : Code " + result.ReturnedError.Code);
										}
									}
									else
									{
										DisplayInfoToaster("Retour annulé : l'article " + SelectedItem.Item.Code + " est enregistré comme sorti");
                                        // The row is removed and the previous-item tracking is
                                        // dropped on the main thread, because ReturnedItemList is
                                        // the bound collection.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            RemoveItemFromList(SelectedItem);
                                            UnkeepTrackReturnedItm(SelectedItem);
                                        });

									}
								}
								else
								{
									DisplayErrorToaster("Erreur durant l'annulation du retour");
								}
							}
							else
							{
								DisplayErrorToaster("Erreur de com avec ellevik durant la suppression de l'article "+ SelectedItem.Item.Code + " du pointage de sortie");
							}

                            // The selection reset is queued after the removal above, so that step
                            // still sees the entity that was cancelled.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                SelectedItem = null;
                            });
						});
					}
                }
            });
        }

        /// <summary>
        /// Removal uses the collection's own equality test, so it only works for the entity taken
        /// from the list, as PopUpMenuCmd selects it.
        /// </summary>
        private void RemoveItemFromList(ReturnControlEntity returnControlItem)
        {
            this.ReturnedItemList.Remove(returnControlItem);
        }

        /// <summary>
        /// Remembers the item only when both the entity and its Item exist, so a reply without an
        /// item leaves the previous one in place.
        /// </summary>
        private void KeepTrackReturnedItm(ReturnControlEntity entityToKeepTrack)
        {
            if(entityToKeepTrack != null
                && entityToKeepTrack.Item != null)
            {
                PreviousReturnedItem = entityToKeepTrack.Item;
            }
        }

        /// <summary>
        /// Reference comparison: the tracking is cleared only when the cancelled row holds the
        /// exact item object last stored, so cancelling an older return leaves it in place.
        /// </summary>
        private void UnkeepTrackReturnedItm(ReturnControlEntity entityToUnkeepTrack)
        {
            if (entityToUnkeepTrack != null
                && PreviousReturnedItem == entityToUnkeepTrack.Item)
            {
                PreviousReturnedItem = null;
            }
        }

        #endregion ViewModel Logic

        #region IListEntitySelectorClient
        /// <summary>
        /// Rent sheets offered for the pending item, filled by ReturnItemProcess before navigating
        /// and read by the selection page through GetCollectionEntity.
        /// </summary>
        private List<BaseEntity> collectionEntityToChooseFrom;

        public List<BaseEntity> GetCollectionEntity()
        {
            return collectionEntityToChooseFrom;
        }

        /// <summary>
        /// A null selection is ignored. A selection that is not a RentSheetEntity, or has an empty
        /// RentSheetCode, only shows a warning on the main thread. A valid sheet is attached to the
        /// selected item, which is created empty if missing, and the return is then confirmed.
        /// </summary>
        public async Task SetSelectedEntity(BaseEntity selectedEntity)
        {
            RentSheetEntity rentSheetChoosen = null;

            if (selectedEntity != null)
            {
                rentSheetChoosen = selectedEntity as RentSheetEntity;

                if (rentSheetChoosen != null && !String.IsNullOrEmpty(rentSheetChoosen.RentSheetCode))
                {
                    if (SelectedItem == null)
                    {
                        // A selection created here has no Code, so the item sent by
                        // LinkRentSheetOnItem has only the chosen sheet.
                        SelectedItem = new ReturnControlEntity() { Item = new ReturnControlItmEntity() };
                    }
                    SelectedItem.Item.RentSheet = rentSheetChoosen;
                    await LinkRentSheetOnItem();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayWarningToaster("Vous devez sélectionner une fiche de location pour valider le retour de cet article");
                    });
                }
            }
        }

        /// <summary>
        /// After this call the field refers to the caller's list itself, not a copy. Clearing first
        /// empties whichever list was stored before, including one an earlier caller may still
        /// hold.
        /// </summary>
        public void SetCollectionEntity(List<BaseEntity> collectionEntity)
        {
            if (collectionEntityToChooseFrom != null)
            {
                collectionEntityToChooseFrom.Clear();
            }
            else
            {
                collectionEntityToChooseFrom = new List<BaseEntity>();
            }
            collectionEntityToChooseFrom = collectionEntity;
        }
        #endregion IListEntitySelectorClient
    }
}
