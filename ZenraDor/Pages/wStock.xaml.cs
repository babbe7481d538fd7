/*
 * Looks up stock and sales figures for a product across stores. A barcode comes from a hardware
 * keyboard message, the entry box or the camera scanner, and is sent as an XML request over TCP to
 * the workstation address held in Settings, on port 7391. EchangeTcp runs on a worker task and
 * parses the reply into the cStock held in Stock. It then hands rendering to the main thread,
 * where SetView builds a fixed store header plus one block per product code and colour. The
 * tEchange task gates every new request, ResetContents clears the previous result before a request
 * starts, and the static pausingEvent makes the worker wait until each main-thread step has run.
 */
using Acr.UserDialogs;
using ZenraDor.Classes;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Magasin;
using ZenraDor.Helpers;
using ZenraDor.ViewModels;
using Sockets.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace ZenraDor.Pages
{
	public partial class wStock : ContentPage
	{
		/// <summary>
		/// Mediator used only to navigate back from this page.
		/// </summary>
		public ZenraDor.Controllers.INavigationMediator NavigationManager { get; set; }

		/// <summary>
		/// Handshake between the worker running EchangeTcp and the main thread: each
		/// BeginInvokeOnMainThread block calls Set at its end, the worker waits on it, then
		/// ResetPausingEvent swaps in a fresh unsignaled event. Being static, it is shared by every
		/// instance of the page.
		/// </summary>
		static ManualResetEvent pausingEvent;

		/// <summary>
		/// Maps HTML entity strings to characters; loaded in OnAppearing and applied to the whole
		/// reply before any value is extracted.
		/// </summary>
		Dictionary<string, char> codeHtml;
		/// <summary>
		/// Created on first camera use and then reused, so its result handler is attached only
		/// once.
		/// </summary>
		ZXingScannerPage scanPage;
		/// <summary>
		/// Replaced by a new client after a timeout, so later requests do not reuse that socket.
		/// </summary>
		TcpSocketClient client;
		/// <summary>
		/// Parsed reply. ResetContents swaps in an empty instance before each request, and SetView
		/// and the scroll handler read it afterwards.
		/// </summary>
		cStock Stock;
		/// <summary>
		/// Barcode of the last search; compared with each product's CodeBarre to bold its rows and
		/// to move its colour group first.
		/// </summary>
		string codeBarre;
		int iProfilResolution;
		/// <summary>
		/// Chooses the command name sent by EchangeTcp and the rendering branch used after the
		/// reply.
		/// </summary>
		eActionStckVnt eAction;
		/// <summary>
		/// Two-slot request parameters: a name ("ean" or "CodeProduit") followed by its value.
		/// </summary>
		string[] lsPrams;
		/// <summary>
		/// Starts true, but the constructor's SetSecondeLigne flips it to false, so the page opens
		/// in label mode where PhysicalKeyboard messages are handled; true means the entry box is
		/// shown and those messages are ignored.
		/// </summary>
		bool bScanSaisie = true;
		/// <summary>
		/// Empty for a barcode search; for a same brand/model search it holds the first product's
		/// code so that product's rows and headers are highlighted.
		/// </summary>
		string sCodeProduit;
		/// <summary>
		/// Refreshed in OnAppearing so a changed setting is used without recreating the page.
		/// </summary>
		string strAddressTCP = Settings.IpDernierPoste;
		int iAddressPort = 7391;
		/// <summary>
		/// Code and label for each product block added to slContent, in the same order, so index i
		/// matches the i-th child read in OnScrollViewScrolled.
		/// </summary>
		List<string> lsCodeProduitHeader = new List<string>();
		List<string> lsLibelleProduitHeader = new List<string>();
		/// <summary>
		/// Fixed-header labels whose text and style the scroll handler swaps to match the block at
		/// the top.
		/// </summary>
		Label lblCodeProduitHeader;
		Label lblLibelleProduitHeader;
		string sActionCousin = "Même marque/modèle";
		string sActionStck = "Recherche stock";
		/// <summary>
		/// Text shown in the loading dialog; set to one of the two action strings before each
		/// request.
		/// </summary>
		string sActionRunning = string.Empty;
		/// <summary>
		/// Starts completed so the first request is allowed; each trigger checks IsCompleted and
		/// ignores input while an exchange is running.
		/// </summary>
		Task tEchange = Task.CompletedTask;

		/// <summary>
		/// InitializeComponent must run first because every later step touches XAML controls.
		/// SetSecondeLigne switches into label mode, and ResetPausingEvent creates the event before
		/// any exchange can start.
		/// </summary>
		public wStock(ZenraDor.Controllers.INavigationMediator navigationManager)
		{
			this.InitializeComponent();
			NavigationManager = navigationManager;
			this.svContent.IsClippedToBounds = true;
		 	client = new TcpSocketClient();
			Stock = new cStock();
			HideBtnProdSameBrandModel(true);
			OverrideEvents();
			SetSecondeLigne();
			ResetPausingEvent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			strAddressTCP = Settings.IpDernierPoste;

			NavigationPage.SetHasNavigationBar(this, false);

			// Each appearance subscribes again, balanced by the Unsubscribe in OnDisappearing.
			// Input is taken only in label mode with no exchange running, and the trimmed text
			// becomes the barcode.
			MessagingCenter.Subscribe<string>(this, "PhysicalKeyboard", (str) =>
			{
				if (!bScanSaisie && tEchange.IsCompleted)
				{
					HideBtnProdSameBrandModel(false);
					this.sActionRunning = sActionStck;
					codeBarre = lblCodeBarre.Text = str.Trim();
					ResetContents();
					sCodeProduit = string.Empty;
					eAction = eActionStckVnt.GetStock;
					if (lsPrams == null) lsPrams = new string[2];
					lsPrams[0] = "ean";
					lsPrams[1] = codeBarre;

					// StartNew on an async method returns Task<Task>; Unwrap yields a task that
					// completes only when EchangeTcp has fully finished, which is what the
					// IsCompleted guards rely on.
					tEchange = Task.Factory.StartNew(EchangeTcp).Unwrap();
				}
			});
			// EchangeTcp reads this dictionary when decoding each reply, so it is loaded whenever
			// the page appears.
			codeHtml = cUtilitaireEllevik.SetHtmlDictionnary();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Stops hardware keyboard input from starting searches while the page is hidden.
			MessagingCenter.Unsubscribe<string>(this, "PhysicalKeyboard");
		}
		/// <summary>
		/// A ManualResetEvent stays signaled after Set, so a new unsignaled one is needed before
		/// the next WaitOne can block again.
		/// </summary>
		void ResetPausingEvent()
		{
			pausingEvent = null;
			pausingEvent = new ManualResetEvent(false);
		}

		void OverrideEvents()
		{
			// Entry box submit: skipped while an exchange runs; otherwise it resets the view and
			// requests stock for the typed code.
			tbxCodeBarre.Completed += (sender, args) =>
			{
				if (!tEchange.IsCompleted) return;
				HideBtnProdSameBrandModel(false);
				ResetContents();
				sCodeProduit = string.Empty;
				this.sActionRunning = sActionStck;
				codeBarre = tbxCodeBarre.Text;
				int iIndex;
				// Cuts the code at the first carriage return, e.g. "3521\r\n" becomes "3521".
				if ((iIndex = codeBarre.IndexOf('\r'))!=-1)
					codeBarre = codeBarre.Remove(iIndex);
				eAction = eActionStckVnt.GetStock;
				if (lsPrams == null) lsPrams = new string[2];
				lsPrams[0] = "ean";
				lsPrams[1] = codeBarre;

				tEchange = Task.Factory.StartNew(EchangeTcp).Unwrap();
			};
			tbxCodeBarre.Focused += (sender, args) =>
			{
				// Clearing on focus lets the next scan or typing replace the previous code rather
				// than append to it.
				tbxCodeBarre.Text = "";
			};
		}

		/// <summary>
		/// Maps the action to the command name placed in the request; None, or any value not
		/// listed, gives an empty string.
		/// </summary>
		string GetAction(eActionStckVnt peAction)
		{
			string sAction = string.Empty;

			switch (peAction)
			{
				case eActionStckVnt.GetStock:
					sAction = "GetStck";
					break;
				case eActionStckVnt.GetCousin:
					sAction = "GetCousin";
					break;
				case eActionStckVnt.None:
					sAction = string.Empty;
					break;
			}

			return sAction;
		}

		/// <summary>
		/// Builds and sends the request, parses the reply into Stock, then renders on the main
		/// thread. bDo is set through the ref call and must be true for results to show. bMsgFinaly
		/// turns false once a server message or an error has been shown; finally then skips
		/// rendering and the disconnect after the try block runs instead.
		/// </summary>
		async Task EchangeTcp()
		{
			bool bDo = false;
			bool bMsgFinaly = true;

			try
			{
				string sInfosToDo = cUtilitaireEllevik.MessageXML(true, "VntStk", this.GetAction(this.eAction), this.lsPrams);
				UserDialogs.Instance.ShowLoading(sActionRunning);
				string strRetMsg = "";

				// Called without await; the reply text and the bDo flag come back only through the
				// ref parameters.
				cUtilitaireEllevik.EnvoieReceptionTCP(this.client, this.strAddressTCP, this.iAddressPort, sInfosToDo, ref bDo, ref strRetMsg, null);

				// Pas d'erreur de retournée
				if (cUtilitaireEllevik.RecuperationContenuXML(strRetMsg, "erreur") == null)
				{
					//Pas de message pour l'utilisateur
					if (cUtilitaireEllevik.RecuperationContenuXML(strRetMsg, "msg") == null)
					{
						// Entities are decoded only after the erreur and msg checks, and before
						// any value is extracted.
						foreach (KeyValuePair<string, char> keycar in codeHtml)
							strRetMsg = strRetMsg.Replace(keycar.Key, keycar.Value.ToString());

						// Removes every '#' from the barcode so it can equal a product's
						// CodeBarre, e.g. "#3521" becomes "3521".
						if (codeBarre.StartsWith("#"))
						{
							codeBarre = codeBarre.Replace("#", "");
						}

						//Récupération des magasins, on en aura toujours au moins 1.
						if (cUtilitaireEllevik.RecuperationBalises(strRetMsg, "mags") == "<mags/>")
						{
							// An empty store list still yields one "Local" store, so the grid has
							// at least one store column.
							Stock.Magasins.Add(new MagasinEntity("", "Local", ""));
						}
						else
						{
							string sMags = cUtilitaireEllevik.RecuperationContenuXML(strRetMsg, "mags");
							string sMag;

							// Each pass reads the first mag element, then removes that exact text
							// so the next pass finds the following one; identical duplicate
							// elements are removed together and give a single store.
							while ((sMag = cUtilitaireEllevik.RecuperationContenuXML(sMags, "mag")) != null)
							{
								MagasinEntity MagasinTmp = new MagasinEntity(cUtilitaireEllevik.RecuperationContenuXML(sMag, "Cod"), cUtilitaireEllevik.RecuperationContenuXML(sMag, "Lib"), cUtilitaireEllevik.RecuperationContenuXML(sMag, "Actif"));
								Stock.Magasins.Add(MagasinTmp);
								sMags = sMags.Replace("<mag>" + sMag + "</mag>", "");
							}
						}

						//Récupération produits
						string sProds = cUtilitaireEllevik.RecuperationContenuXML(strRetMsg, "prods");
						string sProd;

						// Same consume-and-remove loop for products; each prod element becomes one
						// grid row later.
						while ((sProd = cUtilitaireEllevik.RecuperationContenuXML(sProds, "prod")) != null)
						{
							// Stock
							List<string> lsStk = new List<string>();
							string sStks = sProd;
							string balise;

							// Vente
							List<string> lsVent = new List<string>();


							// The tag helper returns the opening tag, so "</" plus that tag
							// without its first character rebuilds the closing tag, e.g. <Stk>
							// gives </Stk>. A self-closing tag counts as "0". FeedProductContent
							// pairs value k with store k.
							while ((balise = cUtilitaireEllevik.RecuperationBalises(sStks, "Stk")) != null)
							{
								String sContenu;
								String sBaliseAreplacer;

								if (balise.Contains("/>"))
								{
									lsStk.Add("0");
									sBaliseAreplacer = balise;
								}
								else
								{
									sContenu = cUtilitaireEllevik.RecuperationContenuXML(sStks, balise);
									lsStk.Add(sContenu);
									sBaliseAreplacer = balise + sContenu + "</" + balise.Substring(1);
								}
								sStks = sStks.Replace(sBaliseAreplacer, "");
							}

							// Sorties
							sStks = sProd;
							// Sales use the same loop, restarted from the full product text; empty
							// tags also count as "0".
							while ((balise = cUtilitaireEllevik.RecuperationBalises(sStks, "Vnt")) != null)
							{
								String sContenu;
								String sBaliseAreplacer;

								if (balise.Contains("/>"))
								{
									lsVent.Add("0");
									sBaliseAreplacer = balise;
								}
								else
								{
									sContenu = cUtilitaireEllevik.RecuperationContenuXML(sStks, balise);
									lsVent.Add(sContenu);
									sBaliseAreplacer = balise + sContenu + "</" + balise.Substring(1);
								}
								sStks = sStks.Replace(sBaliseAreplacer, "");
							}

							// Reste à livrer
							List<string> lsRst = new List<string>();
							sStks = sProd;
							// Remaining-to-deliver values; an empty tag becomes an empty string,
							// which later shows no clock icon.
							while ((balise = cUtilitaireEllevik.RecuperationBalises(sStks, "Rst")) != null)
							{
								string sContenu;
								string sBaliseAreplacer;

								if (balise.Contains("/>"))
								{
									lsRst.Add(string.Empty);
									sBaliseAreplacer = balise;
								}
								else
								{
									sContenu = cUtilitaireEllevik.RecuperationContenuXML(sStks, balise);
									lsRst.Add(sContenu);
									sBaliseAreplacer = balise + sContenu + "</" + balise.Substring(1);
								}
								sStks = sStks.Replace(sBaliseAreplacer, "");
							}

							// Prix vente ttc
							List<string> lsPvTtc = new List<string>();
							sStks = sProd;
							// Price values; an empty tag becomes an empty string, and only
							// non-empty prices make a cell tappable.
							while ((balise = cUtilitaireEllevik.RecuperationBalises(sStks, "PvTtc")) != null)
							{
								string sContenu;
								string sBaliseAreplacer;

								if (balise.Contains("/>"))
								{
									lsPvTtc.Add("");
									sBaliseAreplacer = balise;
								}
								else
								{
									sContenu = cUtilitaireEllevik.RecuperationContenuXML(sStks, balise);
									lsPvTtc.Add(sContenu);
									sBaliseAreplacer = balise + sContenu + "</" + balise.Substring(1);
								}
								sStks = sStks.Replace(sBaliseAreplacer, "");
							}

							//Création produit
							cProduit ProdTmp = new cProduit(cUtilitaireEllevik.RecuperationContenuXML(sProd, "Ean"),
															cUtilitaireEllevik.RecuperationContenuXML(sProd, "Cod"),
															cUtilitaireEllevik.RecuperationContenuXML(sProd, "Lib"),
															cUtilitaireEllevik.RecuperationContenuXML(sProd, "Coul"),
															cUtilitaireEllevik.RecuperationContenuXML(sProd, "Tail"),
															lsStk, lsVent, lsRst, lsPvTtc);

							Stock.Produits.Add(ProdTmp);
							// Removes the processed product so the loop moves on; the loop ends
							// when no prod element remains.
							sProds = sProds.Replace("<prod>" + sProd + "</prod>", "");
						}

					}
					else // Message du poste destiné à l'utilisateur
					{
						// The workstation sent a message for the user instead of data: it is shown
						// on the main thread while this worker blocks until that block has run.
						Device.BeginInvokeOnMainThread(() =>
						{
							BaseViewModel.DisplayWarningToaster(cUtilitaireEllevik.RecuperationContenuXML(strRetMsg, "msg"), ErrorToaster.LENGTH_SHORT);

							pausingEvent.Set();
						});

						pausingEvent.WaitOne();
						ResetPausingEvent();
						// Marks the result as handled, so finally skips rendering and the
						// disconnect after the try block runs instead.
						bMsgFinaly = false;
					}
				}
				else // Management de l'erreur retournée
				{
					//Management de l'erreur retournée
					throw new Exception(cUtilitaireEllevik.MessageErreur(strRetMsg, "Stock"));
				}
			}
			catch (TaskCanceledException)
			{
				// Timeout path: after the alert, the client is disposed and replaced so the next
				// request starts with a fresh socket; the worker waits until this has run.
				Device.BeginInvokeOnMainThread(() =>
				{
					DisplayAlert("Problème de connexion", "Le poste ciblé ne donne aucune réponse.", "OK");
					client.Dispose();
					client = null;
					client = new TcpSocketClient();

					pausingEvent.Set();
				});

				pausingEvent.WaitOne();
				ResetPausingEvent();
				bMsgFinaly = false;
			}
			catch (Exception ex)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// Walks down to the innermost exception and shows its message.
					while (ex.InnerException != null)
						ex = ex.InnerException;

					BaseViewModel.DisplayErrorToaster(ex.Message, ErrorToaster.LENGTH_SHORT);

					pausingEvent.Set();
				});

				pausingEvent.WaitOne();
				ResetPausingEvent();
				bMsgFinaly = false;
			}
			finally
			{
				// On ferme la connexion au serveur.
				if (bDo && bMsgFinaly)
				{
					// Reached only when bDo is true and no message or error was shown; disconnect
					// failures are ignored so rendering still happens.
					try
					{
						await client.DisconnectAsync();
					}
					catch (Exception)
					{
					}
					if (this.Stock != null)
					{
						// Rendering needs at least one store and one product, since SetFixedHeader
						// reads Produits[0]; otherwise a no-product warning is shown.
						if (Stock.Magasins.Count > 0 && Stock.Produits.Count > 0)
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								// Barcode search: the equality predicate puts the colour group
								// containing the scanned barcode first, and the header builder
								// shows only colours because code and label sit in the fixed
								// header.
								if (this.eAction == eActionStckVnt.GetStock)
								{
									BaseViewModel.DisplayInfoToaster(Stock.Produits[0].Code + " - " + Stock.Produits[0].Libelle, ErrorToaster.LENGTH_SHORT);
									SetView((s1, s2) =>
									{
										return s1 == s2;
									}, GetProdHeaderStck);
								}
								else if (this.eAction == eActionStckVnt.GetCousin)
								{
									// Same brand/model search: the predicate never matches, so
									// products keep reply order, and each block shows its own code
									// and label since several products are listed.
									BaseViewModel.DisplayInfoToaster($"{Stock.Produits.Count} produits", ErrorToaster.LENGTH_SHORT);
									this.SetView((s1, s2) =>
									{
										return false;
									}, GetProdHeaderCousin);
								}
								else
								{
									BaseViewModel.DisplayErrorToaster("Action inconnu, impossible de gérer l'affichage", ErrorToaster.LENGTH_SHORT);
								}

								pausingEvent.Set();
							});
							pausingEvent.WaitOne();
							ResetPausingEvent();
						}
						else
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								BaseViewModel.DisplayWarningToaster("Aucun produit trouvé.", ErrorToaster.LENGTH_SHORT);

								pausingEvent.Set();
							});
							pausingEvent.WaitOne();
							ResetPausingEvent();
						}
					}
				}
			}
			// When a message or error path ran, finally skipped the disconnect, so it happens
			// here; failures are ignored.
			try
			{
				if (!bMsgFinaly)
				{
					await client.DisconnectAsync();
				}
			}
			catch (Exception)
			{
			}
			// Closes the loading dialog opened before the send.
			UserDialogs.Instance.HideLoading();
		}

		/// <summary>
		/// Builds the fixed two-row header: column 0 (150 wide) for the first product's code and
		/// label, one 50-wide column per store, then a star column. Example: 3 stores give
		/// iColNumber 4 and widths 150, 50, 50, 50 and *. Row 0 holds each store's code and label,
		/// bold red when Actif is set, and row 1 shows "S / V".
		/// </summary>
		private void SetFixedHeader(int iColNumber)
		{
			bool bHiglingted = false;

			this.PageGridHeader.IsVisible = true;
			this.PageGridHeader.ColumnSpacing = 1.75;
			this.PageGridHeader.RowSpacing = 0;

			for (int i = 0; i < iColNumber; i++)
			{
				if (i != 0)
					this.PageGridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				else
					this.PageGridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
			}
			// Dernière colonne pour le reste
			this.PageGridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star) });

			this.PageGridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
			int iRow = 0;
			this.PageGridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			iRow++;

			for (int i = 0; i < iColNumber; i++)
			{
				bHiglingted = false;

				if (i != 0)
				{
					if (Stock.Magasins[i - 1].Actif == null)
					{
						this.PageGridHeader.Children.Add(GetNewLabel(this.Stock.Magasins[i - 1].Code + " " + this.Stock.Magasins[i - 1].Libelle, TextAlignment.Center, false, false, LineBreakMode.CharacterWrap), i, iRow - 1);
					}
					else
					{
						this.PageGridHeader.Children.Add(GetNewLabel(this.Stock.Magasins[i - 1].Code + " " + this.Stock.Magasins[i - 1].Libelle, TextAlignment.Center, true, false, LineBreakMode.CharacterWrap), i, iRow - 1);
					}
					this.PageGridHeader.Children.Add(GetNewLabel("S / V", TextAlignment.Center, false, false, LineBreakMode.CharacterWrap), i, iRow);
				}
				else
				{
					// These labels are kept in fields so OnScrollViewScrolled can replace their
					// text as blocks scroll past.
					bHiglingted = IsHiglightNeeded(Stock.Produits[0], false, null, sCodeProduit);
					lblCodeProduitHeader = GetNewLabel(Stock.Produits[0].Code, TextAlignment.Center, bHiglingted, false, LineBreakMode.CharacterWrap);
					this.PageGridHeader.Children.Add(lblCodeProduitHeader, i, iRow - 1);
					lblLibelleProduitHeader = GetNewLabel(Stock.Produits[0].Libelle, TextAlignment.Center, bHiglingted, false, LineBreakMode.CharacterWrap);
					this.PageGridHeader.Children.Add(lblLibelleProduitHeader, i, iRow);
				}
			}
		}
		/// <summary>
		/// Header for a same brand/model block. When the product changes, a 1-pixel black separator
		/// spanning both columns sits above a 150-wide code cell and a label cell; the product part
		/// needs both keys. A colour row follows, and null is returned for empty parameters.
		/// </summary>
		private View GetProdHeaderCousin(bool bNewProd, double dHeight, bool bHighligthed, Dictionary<eParamsHeaderStckVnt, string> keyValueParams)
		{
			StackLayout slProdHeader = null;
			Grid grdProdCodeCoul = null;
			Grid grdProductContent = null;

			if (keyValueParams != null && keyValueParams.Count > 0)
			{
				slProdHeader = new StackLayout { Spacing = 0 };

				if (keyValueParams.ContainsKey(eParamsHeaderStckVnt.ProductColor))
				{
					grdProdCodeCoul = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
					grdProdCodeCoul.RowDefinitions.Add(new RowDefinition { Height = new GridLength(dHeight) });
					grdProdCodeCoul.Children.Add(this.GetNewLabel(keyValueParams[eParamsHeaderStckVnt.ProductColor], TextAlignment.Center, bHighligthed), 0, 0);
				}
				if (bNewProd)
				{
					if (keyValueParams.ContainsKey(eParamsHeaderStckVnt.ProductCode) && keyValueParams.ContainsKey(eParamsHeaderStckVnt.ProductLabel))
					{
						grdProductContent = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
						grdProductContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
						grdProductContent.ColumnDefinitions.Add(new ColumnDefinition());
						grdProductContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
						grdProductContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(dHeight) });
						grdProductContent.Children.Add(new BoxView { Color = Color.Black }, 0, 2, 0, 1);
						grdProductContent.Children.Add(this.GetNewLabel(keyValueParams[eParamsHeaderStckVnt.ProductCode], TextAlignment.Center, bHighligthed, false, LineBreakMode.TailTruncation), 0, 1);
						grdProductContent.Children.Add(this.GetNewLabel(keyValueParams[eParamsHeaderStckVnt.ProductLabel], TextAlignment.Center, bHighligthed, false, LineBreakMode.TailTruncation), 1, 1);
					}
				}
				if (grdProductContent != null) slProdHeader.Children.Add(grdProductContent);
				if (grdProdCodeCoul != null) slProdHeader.Children.Add(grdProdCodeCoul);
			}
			return slProdHeader;
		}
		/// <summary>
		/// Header for a barcode search block: only the colour row, since code and label are shown
		/// in the fixed header.
		/// </summary>
		private View GetProdHeaderStck(bool bNewProd, double dHeight, bool bHighligthed, Dictionary<eParamsHeaderStckVnt, string> keyValueParams)
		{
			StackLayout slProdHeader = null;
			Grid grdProdCodeCoul = null;

			if (keyValueParams != null && keyValueParams.Count > 0)
			{
				slProdHeader = new StackLayout { Spacing = 0 };

				if (keyValueParams.ContainsKey(eParamsHeaderStckVnt.ProductColor))
				{
					grdProdCodeCoul = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
					grdProdCodeCoul.RowDefinitions.Add(new RowDefinition { Height = new GridLength(dHeight) });
					grdProdCodeCoul.Children.Add(this.GetNewLabel(keyValueParams[eParamsHeaderStckVnt.ProductColor], TextAlignment.Center, bHighligthed), 0, 0);
				}
				if (grdProdCodeCoul != null) slProdHeader.Children.Add(grdProdCodeCoul);
			}
			return slProdHeader;
		}

		/// <summary>
		/// Replaces the caller's grid through ref with a new one whose columns mirror
		/// SetFixedHeader, so cells align with the store headers.
		/// </summary>
		private void InitProductContent(ref Grid productContentGrid, int iColNumber)
		{
			productContentGrid = new Grid { ColumnSpacing = 1.75, RowSpacing = 0 };

			for (int i = 0; i < iColNumber; i++)
			{
				if (i != 0)
					productContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
				else
					productContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
			}
			// Dernière colonne pour le reste
			productContentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star) });
		}
		/// <summary>
		/// Appends one 40-high row for a product: column 0 shows its size and each store column
		/// holds stock and sales, with a clock icon when something remains to deliver. iRowNumber
		/// is incremented before use, so from -1 the first row is 0. Odd iProduit values get a grey
		/// stripe and even ones white.
		/// </summary>
		private void FeedProductContent(ref Grid ProductContentGrid, cProduit produit, int iColNumber, ref int iRowNumber, int iProduit)
		{
			bool isReteLiv = false;
			bool isPxVente = false;
			bool bIsProdStk = false;

			ProductContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });

			iRowNumber++;

			for (int i = 0; i < iColNumber; i++)
			{
				bIsProdStk = IsHiglightNeeded(produit, false, codeBarre, sCodeProduit);

				if (iProduit % 2 != 0)
					ProductContentGrid.Children.Add(new BoxView { Color = Color.FromRgb(238, 238, 238) }, i, iRowNumber);
				else
					ProductContentGrid.Children.Add(new BoxView { Color = Color.FromRgb(255, 255, 255) }, i, iRowNumber);

				if (i == 0)
				{
					ProductContentGrid.Children.Add(GetNewLabel(produit.Taille, TextAlignment.Center, bIsProdStk, false, LineBreakMode.CharacterWrap), i, iRowNumber);
				}
				else
				{
					bIsProdStk = IsHiglightNeeded(produit, string.IsNullOrEmpty(Stock.Magasins[i - 1].Actif), codeBarre, sCodeProduit);

					// Stops filling columns when the stock or sales list is shorter than the store
					// count; the remaining columns keep only their background.
					if (i > produit.Stks.Count || i > produit.Vnts.Count)
						break;

					if (produit.Rsts != null && produit.Rsts.Count > 0)
					{
						// A value counts as remaining to deliver only when it is non-empty and not
						// "0".
						if (i <= produit.Rsts.Count)
							isReteLiv = !string.IsNullOrEmpty(produit.Rsts[i - 1]) && produit.Rsts[i - 1] != "0";
					}

					if (produit.PvTtc != null && produit.PvTtc.Count > 0 && produit.PvTtc.Count >= i)
					{
						isPxVente = !string.IsNullOrEmpty(produit.PvTtc[i - 1]);
					}

					StackLayout slContainer = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

					// Stores with a non-null Actif are always shown bold red; the others follow
					// the highlight rule.
					if (Stock.Magasins[i - 1].Actif == null)
					{
						slContainer.Children.Add(GetNewLabel(produit.Stks[i - 1], TextAlignment.Center, bIsProdStk, false, LineBreakMode.CharacterWrap));
						if (isReteLiv)
							slContainer.Children.Add(new Image { Source = "clock.png", HeightRequest = 10, WidthRequest = 10, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(-10, 0, 0, 0) });
						slContainer.Children.Add(GetNewLabel(produit.Vnts[i - 1], TextAlignment.Center, bIsProdStk, false, LineBreakMode.CharacterWrap));
					}
					else
					{
						slContainer.Children.Add(GetNewLabel(produit.Stks[i - 1], TextAlignment.Center, true, false, LineBreakMode.CharacterWrap));
						if (isReteLiv)
							slContainer.Children.Add(new Image { Source = "clock.png", HeightRequest = 10, WidthRequest = 10, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(-10, 0, 0, 0) });
						slContainer.Children.Add(GetNewLabel(produit.Vnts[i - 1], TextAlignment.Center, true, false, LineBreakMode.CharacterWrap));
					}

					// Makes the cell tappable when there is a remaining quantity or a price: a
					// small cProduit carries the store label in Code, plus colour, size and the
					// two values, and a bound command shows them in an alert. The tap does nothing
					// unless colour, size and store label are all non-empty.
					if (isReteLiv || isPxVente)
					{
						cProduit ProdInfos = new cProduit();
						if (isReteLiv) ProdInfos.Rsts = new List<string> { produit.Rsts[i - 1] };
						ProdInfos.Couleur = produit.Couleur;
						ProdInfos.Taille = produit.Taille;
						ProdInfos.Code = this.Stock.Magasins[i - 1].Libelle;
						if (isPxVente) ProdInfos.PvTtc = new List<string> { produit.PvTtc[i - 1] };
						var oInfosProduct = new TapGestureRecognizer();
						oInfosProduct.BindingContext = new
						{
							produitInfos = ProdInfos,
							TapOnStckCmd = new Command<ZenraDor.Classes.cProduit>(async (produitInfos) =>
							{
								if (produitInfos != null && !string.IsNullOrEmpty(produitInfos.Couleur) && !string.IsNullOrEmpty(produitInfos.Taille) && !string.IsNullOrEmpty(produitInfos.Code))
								{
									string sMsgToDisplay = string.Empty;
									if (produitInfos.Rsts != null && produitInfos.Rsts.Count > 0)
									{
										sMsgToDisplay += "--- Reste à livrer ---\n" + produitInfos.Rsts[0] + "\n\n";
									}
									if (produitInfos.PvTtc != null && produitInfos.PvTtc.Count > 0)
									{
										sMsgToDisplay += "--- Prix vente TTC ---\n" + produitInfos.PvTtc[0] + "€\n";
									}
									sMsgToDisplay += "\n--- Rappel infos produit ---\nCouleur : " + produitInfos.Couleur + "\nTaille : " + produitInfos.Taille + "\n";
									await DisplayAlert(produitInfos.Code, sMsgToDisplay, "OK");
								}
							})
						};
						// Command and parameter are bound by property name from the anonymous
						// BindingContext, so these strings must match its members.
						oInfosProduct.SetBinding(TapGestureRecognizer.CommandProperty, "TapOnStckCmd");
						oInfosProduct.SetBinding(TapGestureRecognizer.CommandParameterProperty, "produitInfos");
						slContainer.GestureRecognizers.Add(oInfosProduct);
						// Both flags are reset so a value from this column does not carry into the
						// next store, where the count checks may skip recomputing them.
						isReteLiv = isPxVente = false;

					}

					ProductContentGrid.Children.Add(slContainer, i, iRowNumber);
				}
			}
			// Dernière colonne pour le reste
			if (iProduit % 2 != 0)
				ProductContentGrid.Children.Add(new BoxView { Color = Color.FromRgb(238, 238, 238) }, iColNumber, iColNumber + 2, iRowNumber, iRowNumber + 1);
			else
				ProductContentGrid.Children.Add(new BoxView { Color = Color.FromRgb(255, 255, 255) }, iColNumber, iColNumber + 2, iRowNumber, iRowNumber + 1);
		}

		/// <summary>
		/// True when the product's code equals the searched code in a store not flagged inactive,
		/// or when its barcode equals the scanned one. Example: with sCodeProduit "X", a product
		/// coded "X" is highlighted except in columns whose store Actif is null or empty.
		/// </summary>
		static bool IsHiglightNeeded(cProduit produit, bool isMagNotActif, string sCodeBarre, string sCodeProduit)
		{
			return (produit.Code == sCodeProduit && !isMagNotActif) || produit.CodeBarre == sCodeBarre;
		}

		/// <summary>
		/// Signature shared by GetProdHeaderStck and GetProdHeaderCousin, so SetView can build
		/// either header style.
		/// </summary>
		delegate View GetProdHeader(bool bNewProd, double dHeight, bool bHighligthed, Dictionary<eParamsHeaderStckVnt, string> keyValueParams);
		/// <summary>
		/// Groups consecutive products by code, then by colour: each code gets a container added to
		/// slContent, and each colour in it gets a header view plus a grid with one row per
		/// product. A colour group is flushed into its container when the next group starts; it is
		/// appended, or inserted at the top when IsProdFirst matched one of its products. Example:
		/// code A in red then blue, scanned barcode in blue, shows blue above red.
		/// </summary>
		void SetView(Func<string, string, bool> IsProdFirst, GetProdHeader funcGetProdHeader)
		{
			StackLayout slContainer = null;
			Grid productContentGrid = null;
			Dictionary<eParamsHeaderStckVnt, string> dicoKeyValue = new Dictionary<eParamsHeaderStckVnt, string>();
			View ProdHeader = null;
			string sPrevProdCouleur = null;
			string sPrevProdCode = null;
			// Column count including the product column, e.g. 3 stores give 4.
			int iMagNumber = Stock.Magasins.Count + 1;
			int iRowNumber = -1;
			int iSavedRowNumber = iRowNumber;
			int iProdNumber = 0;
			bool bNewProdColor = false;
			bool bNewProd = false;
			bool bHighligthed = false;
			double RowHeaderDefHeight = 30;
			bool bIsProdStkFirst = false;

			gdContent.IsVisible = true;
			SetFixedHeader(iMagNumber);

			foreach (cProduit produit in Stock.Produits)
			{
				// The highlight reaches a header only when this product starts a new group; it is
				// cleared after every product.
				if (produit.Code == sCodeProduit)
				{
					bHighligthed = true;
				}

				bNewProd = sPrevProdCode == produit.Code ? false : true;
				bNewProdColor = sPrevProdCouleur == produit.Couleur ? false : true;

				if (bNewProd || bNewProdColor)
				{
					// The previous colour group is flushed into its container before that
					// container is pushed to slContent below.
					if (productContentGrid != null)
					{
						if (!bIsProdStkFirst)
						{
							slContainer.Children.Add(ProdHeader);
							slContainer.Children.Add(productContentGrid);
						}
						else
						{
							slContainer.Children.Insert(0, ProdHeader);
							slContainer.Children.Insert(1, productContentGrid);
						}
						bIsProdStkFirst = false;
						productContentGrid = null;
						iRowNumber = iSavedRowNumber = -1;
						iProdNumber = 0;
					}
					if (bNewProd)
					{
						if (slContainer != null) slContent.Children.Add(slContainer);
						slContainer = new StackLayout { Spacing = 0 };

						// One entry per code container keeps these lists aligned with slContent
						// children for the scroll handler.
						lsCodeProduitHeader.Add(produit.Code);
						lsLibelleProduitHeader.Add(produit.Libelle);
						dicoKeyValue.Add(eParamsHeaderStckVnt.ProductCode, produit.Code);
						dicoKeyValue.Add(eParamsHeaderStckVnt.ProductLabel, produit.Libelle);
					}
					dicoKeyValue.Add(eParamsHeaderStckVnt.ProductColor, produit.Couleur);
					ProdHeader = funcGetProdHeader(bNewProd, RowHeaderDefHeight, bHighligthed, dicoKeyValue);
					// The dictionary is reused for each group, so it is cleared right after the
					// header is built.
					dicoKeyValue.Clear();
					InitProductContent(ref productContentGrid, iMagNumber);
				}

				if (IsProdFirst(produit.CodeBarre, codeBarre)) bIsProdStkFirst = true;
				FeedProductContent(ref productContentGrid, produit, iMagNumber, ref iRowNumber, iProdNumber);
				bHighligthed = false;

				sPrevProdCouleur = produit.Couleur;
				sPrevProdCode = produit.Code;
				iProdNumber++;
			}
			// Flushes the last group, which no following product triggered.
			if (productContentGrid != null)
			{
				if (!bIsProdStkFirst)
				{
					slContainer.Children.Add(ProdHeader);
					slContainer.Children.Add(productContentGrid);
				}
				else
				{
					slContainer.Children.Insert(0, ProdHeader);
					slContainer.Children.Insert(1, productContentGrid);
				}
				slContent.Children.Add(slContainer);
			}
		}

		/// <summary>
		/// Shared label style: bold acts as the highlight flag and gives bold red text, otherwise
		/// regular black, both at size 18.
		/// </summary>
		Label GetNewLabel(string text, TextAlignment vAlignement, bool bold = false, bool bUnderline = false, LineBreakMode lineBrkMode = LineBreakMode.CharacterWrap)
		{
			if (!bold)
			{
				return (new Label
				{
					Text = text,
					VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
					HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
					VerticalTextAlignment = vAlignement,
					HorizontalTextAlignment = TextAlignment.Center,
					FontSize = 18,
					FontAttributes = FontAttributes.None,
					TextColor = Color.Black,
					TextDecorations = bUnderline ? TextDecorations.Underline : TextDecorations.None,
					LineBreakMode = lineBrkMode
				});
			}
			else
			{
				return (new Label
				{
					Text = text,
					VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
					HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
					VerticalTextAlignment = vAlignement,
					HorizontalTextAlignment = TextAlignment.Center,
					FontSize = 18,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.Red,
					TextDecorations = bUnderline ? TextDecorations.Underline : TextDecorations.None,
					LineBreakMode = lineBrkMode
				});
			}
		}

		/// <summary>
		/// Toggles the input mode. Label mode hides the entry box and lets hardware keyboard
		/// messages in; entry mode shows and focuses the box. The button image shows the mode one
		/// can switch to, and the flag is flipped last so the branch reflects the old value.
		/// </summary>
		private void SetSecondeLigne()
		{
			if (bScanSaisie)
			{
				tbxCodeBarre.Unfocus();
				tbxCodeBarre.IsVisible = false;
				lblCodeBarre.IsVisible = true;
				lblCodeBarre.Text = "Stock/Vente";
				btnScannerSaisie.ImageSource = "Keyboard.png";
			}
			else
			{
				lblCodeBarre.Text = string.Empty;
				lblCodeBarre.IsVisible = false;
				tbxCodeBarre.IsVisible = true;
				tbxCodeBarre.Focus();
				btnScannerSaisie.ImageSource = "Barcode.png";
			}
			bScanSaisie = !bScanSaisie;
		}

		/// <summary>
		/// Clears the previous result before each request: view blocks, a fresh Stock, and the
		/// header lists and labels the scroll handler checks. gdContent stays hidden until SetView
		/// shows it again.
		/// </summary>
		private void ResetContents()
		{
			if (this.slContent.Children.Count != 0)
			{
				this.slContent.Children.Clear();
			}
			if (this.Stock != null)
			{
				this.Stock = null;
				this.Stock = new cStock();
			}
			if (lsCodeProduitHeader != null && lsCodeProduitHeader.Count > 0) lsCodeProduitHeader.Clear();
			if (lsLibelleProduitHeader != null && lsLibelleProduitHeader.Count > 0) lsLibelleProduitHeader.Clear();
			lblCodeProduitHeader = null;
			lblLibelleProduitHeader = null;
			// Rows, columns and children are all cleared because SetFixedHeader adds them anew on
			// each render.
			if (PageGridHeader.Children.Count > 0)
			{
				this.PageGridHeader.RowDefinitions.Clear();
				this.PageGridHeader.ColumnDefinitions.Clear();
				this.PageGridHeader.Children.Clear();
			}
			gdContent.IsVisible = false;
		}

		/// <summary>
		/// Returns 1 for widths above 384, else 0, e.g. 360 gives 0 and 411 gives 1.
		/// </summary>
		int TypeResolution(double screenWidth)
		{
			int iTypeResolution = 0;

			if (screenWidth > 384)
				iTypeResolution = 1;

			return iTypeResolution;
		}

		private void BtnRetour_Clicked(Object obj, EventArgs args)
		{
			NavigationManager.NotifyNavigation(NavigationCommand.GoBack, null);
		}

		/// <summary>
		/// Needs a finished exchange and at least one product; the first product's code becomes
		/// both the request parameter and sCodeProduit for highlighting. ResetContents runs after
		/// that code is read because it replaces Stock. The button stays hidden until the next
		/// barcode search shows it.
		/// </summary>
		private void BtnProdSameBrandModel_Clicked(Object obj, EventArgs args)
		{
			if (!tEchange.IsCompleted) return;
			if (Stock != null && Stock.Produits != null && Stock.Produits.Count > 0)
			{
				lblCodeBarre.Text = sActionRunning = sActionCousin;
				eAction = eActionStckVnt.GetCousin;
				if (lsPrams == null) lsPrams = new string[2];
				lsPrams[0] = "CodeProduit";
				lsPrams[1] = Stock.Produits[0].Code;
				sCodeProduit = Stock.Produits[0].Code;
				ResetContents();
				tEchange = Task.Factory.StartNew(EchangeTcp).Unwrap();
				HideBtnProdSameBrandModel(true);
			}
			else
			{
				BaseViewModel.DisplayErrorToaster("Aucun produit, recherche impossible", ErrorToaster.LENGTH_SHORT);
			}
		}

		private void BtnScannerSaisir_Clicked(Object obj, EventArgs args)
		{
			SetSecondeLigne();
		}

		/// <summary>
		/// Opening the camera is refused while an exchange runs. The scanner page is built once; on
		/// a result it stops scanning first, then on the main thread closes the modal and starts
		/// the same stock request as the other inputs.
		/// </summary>
		private void BtnScannerCamera_Clicked(Object obj, EventArgs args)
		{
			if (!tEchange.IsCompleted) return;
			if (scanPage == null)
			{
				scanPage = new ZXingScannerPage();
				scanPage.OnScanResult += (result) =>
				{
					scanPage.IsScanning = false;

					Device.BeginInvokeOnMainThread(() =>
					{
						HideBtnProdSameBrandModel(false);
						Navigation.PopModalAsync();
						sActionRunning = sActionStck;
						codeBarre = lblCodeBarre.Text = result.Text;
						ResetContents();
						sCodeProduit = string.Empty;
						eAction = eActionStckVnt.GetStock;
						if (lsPrams == null) lsPrams = new string[2];
						lsPrams[0] = "ean";
						lsPrams[1] = codeBarre;

						tEchange = Task.Factory.StartNew(EchangeTcp).Unwrap();
					});
				};
			}

			Navigation.PushModalAsync(scanPage);
		}

		/// <summary>
		/// Sets the button and the last row of gdContainer together to 0 or 50 high, so a hidden
		/// button leaves no gap.
		/// </summary>
		private void HideBtnProdSameBrandModel(bool bHidden)
		{
			if (bHidden)
			{
				btnProdSameBrandModel.IsVisible = false;
				btnProdSameBrandModel.HeightRequest = 0;
				gdContainer.RowDefinitions.Last().Height = 0;
			}
			else
			{
				btnProdSameBrandModel.IsVisible = true;
				btnProdSameBrandModel.HeightRequest = 50;
				gdContainer.RowDefinitions.Last().Height = 50;
			}
		}

		/// <summary>
		/// Mirrors horizontal scrolling from the header to the content; the inequality check keeps
		/// the two handlers from echoing each other.
		/// </summary>
		private void OnHeaderScrollViewScrolled(object sender, ScrolledEventArgs e)
		{
			if (sender is ScrollView && svContent != null)
			{
				if (svContent.ScrollX != e.ScrollX)
				{
					svContent.ScrollToAsync(e.ScrollX, svContent.ScrollY, false);
				}
			}
		}

		/// <summary>
		/// Mirrors horizontal scrolling to the header, then makes the fixed header a sticky title.
		/// It finds the block in the scrolled StackLayout whose vertical span contains ScrollY and
		/// shows that block's code and label, in bold red underlined when it is the searched
		/// product.
		/// </summary>
		private void OnScrollViewScrolled(object sender, ScrolledEventArgs e)
		{
			ScrollView senderSV;
			StackLayout senderContentStck = null;

			if ((senderSV = sender as ScrollView) != null)
			{
				if (svHeader != null && svHeader.ScrollX != e.ScrollX)
				{
					svHeader.ScrollToAsync(e.ScrollX, svHeader.ScrollY, false);
				}

				if ((senderContentStck = senderSV.Content as StackLayout) != null)
				{
					if (lsCodeProduitHeader != null && lsCodeProduitHeader.Count() > 0 && PageGridHeader != null
						&& PageGridHeader.IsVisible && lblCodeProduitHeader != null && lblLibelleProduitHeader != null
						&& lsLibelleProduitHeader != null && lsLibelleProduitHeader.Count() > 0)
					{
						for (int i = 0; i < senderContentStck.Children.Count; i++)
						{
							// Example: blocks at Y 0 (height 300) and Y 300 (height 200) with
							// ScrollY 350 select index 1.
							if (e.ScrollY >= senderContentStck.Children[i].Y && e.ScrollY < senderContentStck.Children[i].Y + senderContentStck.Children[i].Height)
							{
								// Labels are restyled only when the block changes, so ordinary
								// scroll events within a block change nothing.
								if (lblCodeProduitHeader.Text != (lsCodeProduitHeader[i] ?? ""))
								{
									if (lsCodeProduitHeader[i] == sCodeProduit)
									{
										lblCodeProduitHeader.TextColor = Color.Red;
										lblCodeProduitHeader.FontAttributes = FontAttributes.Bold;
										lblCodeProduitHeader.TextDecorations = TextDecorations.Underline;
										lblLibelleProduitHeader.TextColor = Color.Red;
										lblLibelleProduitHeader.FontAttributes = FontAttributes.Bold;
										lblLibelleProduitHeader.TextDecorations = TextDecorations.Underline;
									}
									else
									{
										lblCodeProduitHeader.TextColor = Color.Black;
										lblCodeProduitHeader.FontAttributes = FontAttributes.None;
										lblCodeProduitHeader.TextDecorations = TextDecorations.None;
										lblLibelleProduitHeader.TextColor = Color.Black;
										lblLibelleProduitHeader.FontAttributes = FontAttributes.None;
										lblLibelleProduitHeader.TextDecorations = TextDecorations.None;
									}
									lblCodeProduitHeader.Text = (lsCodeProduitHeader[i] ?? "");
									lblLibelleProduitHeader.Text = (lsLibelleProduitHeader[i] ?? "");
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
