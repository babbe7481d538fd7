/*
 * Runs a step-by-step choice of a setting over TCP. Each exchange runs on a background task,
 * builds an XML request chosen by iTypeEchange, sends it to the last station address on port 7391
 * and parses the reply. A reply that lists plots makes VisibiliteGrid show them as "(code) label"
 * buttons. A click stores that code in wizards under the current wizard number and starts the next
 * exchange; on wizard 5 it asks for a calculation from all stored choices. A reply whose
 * codeSkiman matches the sheet sets bQuitter, and the finally block then writes the setting to
 * OutputControlItem and goes back through Quitter; a value typed in tbxRegMan skips the wizards.
 */
using Acr.UserDialogs;
using ZenraDor.Classes;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.OutputControl;
using ZenraDor.Helpers;
using ZenraDor.ViewModels;
using Sockets.Plugin;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenraDor.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class wReglages : ContentPage
    {
        /// <summary>
        /// Carries the navigation mediator and the OutputControlItem whose CustomerSetting and
        /// IsSettingValidated are written when the page closes.
        /// </summary>
        public CustomerSettingViewModel ViewModel { get; set; }

        /// <summary>
        /// Sent in calculation and manual requests, and compared with the reply's codeSkiman to
        /// decide whether the page closes.
        /// </summary>
        public string CodeSkiman { get; set; }
        public string IndiceSkiman { get; set; }
        /// <summary>
        /// Dot-decimal setting string, from the server reply or the manual entry; null after a
        /// calculation reply without a reglage tag, which Quitter then reports as not validated.
        /// </summary>
        public string Reglage { get; set; }
        /// <summary>
        /// Static, so all instances of the page share one event; after an error the worker thread
        /// blocks on it until the main thread has run the alert lambda and set it.
        /// </summary>
        static ManualResetEvent pausingEvent;
        /// <summary>
        /// Index 0 is used for wizard queries (exchange types 0 and 1), index 1 for the calculation
        /// and the manual update (types 2 and 3).
        /// </summary>
        private string[] racine = { "Reglage", "PoiSor" };
        /// <summary>
        /// Read once at construction and read again in OnAppearing, so a changed station address is
        /// picked up.
        /// </summary>
        string strAddressTCP = Settings.IpDernierPoste;
        int iAddressPort = 7391;
        TcpSocketClient client;
        /// <summary>
        /// Indexes 0–14 are the 5x3 grid and 15–17 the three level buttons used only for wizard 5.
        /// </summary>
        List<Button> Boutons;
        Dictionary<string, char> codeHtml;
        /// <summary>
        /// Wizard number → chosen plot code, sorted so enumeration and ElementAt follow ascending
        /// wizard numbers; the removal in BtnWizard_Clicked and the previous-step search in
        /// BtnRetour_Clicked depend on that order.
        /// </summary>
        SortedDictionary<int, int> wizards;
        /// <summary>
        /// Plot code → label for the wizard on screen, rebuilt from each reply; the sorting puts
        /// the buttons in ascending code order.
        /// </summary>
        SortedDictionary<int, string> plots;
        /// <summary>
        /// Set only when a reply confirms the sheet code; the finally block then closes the page.
        /// </summary>
        bool bQuitter;
        int iPlot;
        /// <summary>
        /// Set from the reply's wiz tag and changed by the button handlers before they start an
        /// exchange.
        /// </summary>
        int iWizard;
        /// <summary>
        /// 0 asks for the first wizard list, 1 sends the current wizard's choice, 2 asks for the
        /// setting calculation, 3 sends the manual setting.
        /// </summary>
        int iTypeEchange;
        
        /// <param name="navigationManager">Linker le manageur de navigation à la vue. Etant Singleton il sera instancié automatiquement</param>
        public wReglages(INavigationMediator navigationManager)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            //Définition du context de données
            ViewModel = new CustomerSettingViewModel(navigationManager);

            //Définition du type de clavier pour la saisie manuelle de réglage
            tbxRegMan.Keyboard = Keyboard.Numeric;

            // The order matters: VisibiliteGrid addresses these buttons by index, with an offset
            // of 15 for wizard 5.
            Boutons = new List<Button>
            {
                btn1, btn2, btn3, btn4, btn5, btn6, btn7, btn8, btn9, btn10, btn11, btn12, btn13, btn14, btn15,
                btnDebutant, btnIntermediaire, btnProfessionnel
            };

            // The message grid stays up until the first reply fills the button grid.
            VisibiliteGrid(0, message: "Chargement en cours...");
        }

        /// <summary>
        /// Charge les données de la vue
        /// </summary>
        public void LoadPageData(OutputControlEntity linkedItem)
        {
            //Linker la DTO à la vue
            ViewModel.OutputControlItem = linkedItem;

            //Chargement de la vue
            LoadPageData(ViewModel.OutputControlItem.SkimanSheetCode, ViewModel.OutputControlItem.SkimanIndiceNumber);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            strAddressTCP = Settings.IpDernierPoste;
        }
        /// <summary>
        /// Clears every choice and all reply state for the given sheet, then starts the first
        /// exchange; calling it again drops earlier selections.
        /// </summary>
        public void LoadPageData(string linkedSkimanCode, string linkedSkimanIndice)
        {
            CodeSkiman = linkedSkimanCode;
            IndiceSkiman = linkedSkimanIndice;
            Reglage = string.Empty;
            tbxRegMan.Text = string.Empty;
            client = new TcpSocketClient();
            wizards = new SortedDictionary<int, int>();
            plots = new SortedDictionary<int, string>();
            codeHtml = cUtilitaireEllevik.SetHtmlDictionnary();
            // A new unsignaled event, so a wait left from a previous load can't release the next
            // error wait early.
            ResetPausingEvent();
            bQuitter = false;
            iTypeEchange = 0;
            // Runs on a thread-pool task and the Task returned by EchangeTcp is not awaited, so
            // every failure has to be handled inside EchangeTcp.
            Task.Factory.StartNew(EchangeTcp);
        }
        private void ResetPausingEvent()
        {
            // The old event is disposed before it is replaced, because the field is shared and is
            // reset after each error wait.
            pausingEvent?.Dispose();
            pausingEvent = null;
            pausingEvent = new ManualResetEvent(false);
        }
        /// <summary>
        /// Méthode de gestion d'affinage de l'affichage suivant 2 paramètres:
        /// 1 - iGrid: le Grid à afficher, 0- Grid message et 1- Grid des boutons en grille 5x3
        /// 2 - iBtn: le nombre de bouton sur 15 à afficher
        /// </summary>
        /// <param name="iGrid">Le Grid à afficher, 0 - Message, 1 - Boutons</param>
        /// <param name="iBtn">Le nombre de bouton sur 15 à afficher</param>
        private void VisibiliteGrid(int iGrid, int iBtn = 0, string message = null)
        {
            switch (iGrid)
            {
                case 0:
                    gdInfo.IsVisible = true;
                    gdWizard.IsVisible = false;
                    lblInfo.Text = message;
                    break;
                case 1:
                    // Les paramètres sont iGrid à 1, avec un nombre de boutons affichés qui dépend de iBtn
                    foreach (Button b in Boutons)
                    {
                        // All buttons are hidden first, so buttons left from a longer earlier list
                        // do not stay visible.
                        b.IsVisible = false;
                    }
                    gdWizard.IsVisible = true;
                    gdInfo.IsVisible = false;

                    int iPlotWiz = -1;
                    bool tryPlot = false;
                    if (wizards != null)
                    {
                        // TryGetValue sets the out value to 0 on a miss, so tryPlot is tested as
                        // well below; otherwise a plot with code 0 would be highlighted although
                        // nothing was chosen.
                        tryPlot = wizards.TryGetValue(iWizard, out iPlotWiz);
                    }

                    int debutCouleur = 0;
                    if (iWizard == 5)
                    {
                        // Wizard 5 draws on the last three buttons: three plots go to Boutons[15],
                        // [16] and [17].
                        debutCouleur = 15;
                    }

                    // iBtn comes from plots.Count, and ElementAt walks the sorted codes, so button
                    // i shows the i-th lowest code.
                    for (int i = 0; i < iBtn; i++)
                    {
                        var kvp = plots.ElementAt(i);
                        Boutons[i + debutCouleur].Text = "(" + kvp.Key + ") " + kvp.Value;
                        Boutons[i + debutCouleur].IsVisible = true;
                        if (iPlotWiz == kvp.Key && tryPlot)
                        {
                            // The plot already stored for this wizard is drawn in blue, so a
                            // return to a step shows the earlier choice; all others are grey.
                            Boutons[i + debutCouleur].BackgroundColor = Color.FromHex("5eceff");
                        }
                        else
                        {
                            Boutons[i + debutCouleur].BackgroundColor = Color.FromHex("d4d4d4");
                        }
                    }
                    break;
                default:
                    // Any other iGrid value hides both grids.
                    gdInfo.IsVisible = gdWizard.IsVisible = false;
                    break;
            }
        }
        private async Task EchangeTcp()
        {
            // The loading overlay is hidden in the finally block on every path, success or error.
            UserDialogs.Instance.ShowLoading("Chargement en cours...");
            bool bIsConnected = false;
            try
            {
                string messageTCP = null;
                if (iTypeEchange == 0)
                {
                    //Chargement des wizards
                    messageTCP = cUtilitaireEllevik.MessageXML(false, racine[0], null, "wiz", "0", "plot", "");
                }
                else if (iTypeEchange == 1)
                {
                    // Needs iWizard to be a key of wizards; otherwise First throws, and the
                    // general catch shows the exception message in an alert.
                    var kvp = wizards.Where(item => item.Key == this.iWizard).First();
                    messageTCP = cUtilitaireEllevik.MessageXML(false, racine[0], null, "wiz", kvp.Key.ToString(), "plot", kvp.Value.ToString());
                }
                else if (iTypeEchange == 2)//GetClosestSetting
                {
                    messageTCP = cUtilitaireEllevik.MessageXML(true, racine[1], "calculReglage", "codeSkiman", CodeSkiman, "indiceSkiman", IndiceSkiman, "wizards", "");
                    // Four or five stored choices are nested as wizard elements inside the wizards
                    // element, in ascending wizard order; for example {1:10, 2:20, 3:30, 4:40}
                    // gives four entries with wiz 1–4 and plot 10–40.
                    if (wizards.Count == 4)
                    {
                        messageTCP = messageTCP.Insert(messageTCP.IndexOf("</wizards>"),
                            cUtilitaireEllevik.MessageXML("wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(0).Key.ToString(), "plot", wizards.ElementAt(0).Value.ToString()),
                                    "wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(1).Key.ToString(), "plot", wizards.ElementAt(1).Value.ToString()),
                                    "wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(2).Key.ToString(), "plot", wizards.ElementAt(2).Value.ToString()),
                                    "wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(3).Key.ToString(), "plot", wizards.ElementAt(3).Value.ToString())));
                    }
                    else if (wizards.Count == 5)
                    {
                        messageTCP = messageTCP.Insert(messageTCP.IndexOf("</wizards>"),
                            cUtilitaireEllevik.MessageXML("wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(0).Key.ToString(), "plot", wizards.ElementAt(0).Value.ToString()),
                                    "wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(1).Key.ToString(), "plot", wizards.ElementAt(1).Value.ToString()),
                                    "wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(2).Key.ToString(), "plot", wizards.ElementAt(2).Value.ToString()),
                                    "wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(3).Key.ToString(), "plot", wizards.ElementAt(3).Value.ToString()),
                                    "wizard",
                                    cUtilitaireEllevik.MessageXML("wiz", wizards.ElementAt(4).Key.ToString(), "plot", wizards.ElementAt(4).Value.ToString())));
                    }
                    else
                    {
                        // Any other count stops the exchange here and the general catch reports it
                        // in an alert.
                        throw new Exception("Il y a une erreur dans le nombre d'arguments à retourner.");
                    }
                }
                else if (iTypeEchange == 3)//On envoie la mise à jour du réglage manuel
                {
                    messageTCP = cUtilitaireEllevik.MessageXML(true, racine[1], "reglage", "codeSkiman", CodeSkiman, "indiceSkiman", IndiceSkiman, "reglage", Reglage);
                }
                
                string strRetour = "";

                // Fills strRetour and bIsConnected by ref; bIsConnected later decides whether the
                // finally block disconnects and acts on the result.
                cUtilitaireEllevik.EnvoieReceptionTCP(client, strAddressTCP, iAddressPort, messageTCP, ref bIsConnected, ref strRetour);

                // S'il n'y a pas d'erreur
                if (cUtilitaireEllevik.RecuperationContenuXML(strRetour, "erreur") == null)
                {
                    // S'il n'y a pas de message
                    if (cUtilitaireEllevik.RecuperationContenuXML(strRetour, "msg") == null)
                    {
                        // Each key from the dictionary is replaced by its character before the
                        // reply is searched, so labels come out as plain characters.
                        foreach (var char_html in codeHtml)
                        {
                            strRetour = strRetour.Replace(char_html.Key, char_html.Value.ToString());
                        }
                        if (iTypeEchange != 3)
                        {
                            //Comportement de gestion de la pop-up des wizards
                            if (cUtilitaireEllevik.RecuperationContenuXML(strRetour, "calculreglage") == null)
                            {
                                // Convert.ToInt32 on a missing wiz (null) gives 0.
                                iWizard = Convert.ToInt32(cUtilitaireEllevik.RecuperationContenuXML(strRetour, "wiz"));
                                //Récupère les plots dans strRetour
                                string plot = cUtilitaireEllevik.RecuperationContenuXML(strRetour, "plots");
                                string lib = cUtilitaireEllevik.RecuperationContenuXML(strRetour, "lib");
                                if (lib != null)
                                {
                                    // The Valeur of each parameter whose Index equals the wizard
                                    // number is added to the label after a space; empty values add
                                    // nothing.
                                    if (ViewModel.OutputControlItem.Parameters != null
                                        && ViewModel.OutputControlItem.Parameters.Count > 0)
                                    {
                                        foreach (ParamEntity param in ViewModel.OutputControlItem.Parameters)
                                        {
                                            if (param.Index == iWizard)
                                            {
                                                if (!string.IsNullOrEmpty(param.Valeur))
                                                {
                                                    lib = lib + " " + param.Valeur;
                                                }
                                            }
                                        }
                                    }

                                    // Labels must be changed on the main thread, because this code
                                    // runs on the background task.
                                    Device.BeginInvokeOnMainThread(() => { lblNomWizardReglage.Text = lib; });
                                }
                                plots = null;
                                plots = new SortedDictionary<int, string>();
                                string strSousPlot = null;
                                // The plots string is consumed: after an entry is added, its exact
                                // <plot>…</plot> text is removed so the next lookups reach the
                                // following entry.
                                while ((strSousPlot = cUtilitaireEllevik.RecuperationContenuXML(plot, "plot")) != null)
                                {
                                    int iCode = Convert.ToInt32(cUtilitaireEllevik.RecuperationContenuXML(plot, "Cod"));
                                    string strPlot = cUtilitaireEllevik.RecuperationContenuXML(plot, "Lib");
                                    // A plot without Lib ends the loop, and any entries after it
                                    // are not shown.
                                    if (strPlot == null)
                                        break;
                                    // A repeated Cod makes Add throw, and the general catch shows
                                    // it in an alert.
                                    plots.Add(iCode, strPlot);
                                    plot = plot.Replace("<plot>" + strSousPlot + "</plot>", "");
                                }
                                // Shows one button for each parsed plot; the return skips the
                                // calculation handling below.
                                Device.BeginInvokeOnMainThread(() => { VisibiliteGrid(1, plots.Count); });
                                return;
                            }
                            //Ici on a un reglage dans strRetour
                            string motifSkiman = cUtilitaireEllevik.RecuperationContenuXML(strRetour, "codeSkiman");
                            // Reglage is stored even when the codes differ, but the page only
                            // closes on a match.
                            Reglage = cUtilitaireEllevik.RecuperationContenuXML(strRetour, "reglage");
                            // On a mismatch bQuitter stays false, and the finally block warns that
                            // the setting belongs to another sheet if wizard 5 was chosen.
                            if (CodeSkiman.Equals(motifSkiman))
                            {
                                bQuitter = true;
                                return;
                            }
                        }
                        else//Mise à jour du réglage manuel
                        {
                            string motifSkiman = cUtilitaireEllevik.RecuperationContenuXML(strRetour, "codeSkiman");
                            // The manual update only closes the page when the reply echoes the
                            // same sheet code; Reglage keeps the typed value.
                            if (CodeSkiman.Equals(motifSkiman))
                            {
                                bQuitter = true;
                                return;
                            }
                        }
                    }
                    else
                    {
                        throw new Exception((cUtilitaireEllevik.RecuperationContenuXML(strRetour, "msg")));
                    }
                }
                else
                {
                    throw new Exception((cUtilitaireEllevik.MessageErreur(strRetour, "Pointage Sortie\\Reglage")));
                }
            }
            catch (TaskCanceledException)
            {
                // DisplayAlert is not awaited, so Set runs as soon as the alert is queued; the
                // worker waits only until this lambda has run, then gets a fresh event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Problème de connexion", "Le poste ciblé ne donne aucune réponse.", "OK");
                    // A new client replaces the one that got no answer, so the next exchange
                    // starts on a fresh socket.
                    client = null;
                    client = new TcpSocketClient();
                    pausingEvent.Set();
                });
                pausingEvent.WaitOne();
                ResetPausingEvent();
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The innermost exception gives the message shown to the user.
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }
                    DisplayAlert("Exception levée", ex.Message, "OK");
                    pausingEvent.Set();
                });
                pausingEvent.WaitOne();
                ResetPausingEvent();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                if (bIsConnected)
                {
                    // Disconnect and any close or warning happen only after a connection was made,
                    // so an exchange that failed to connect just leaves the page as it is.
                    await client.DisconnectAsync();
                    if (bQuitter)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (Reglage != null)
                            {
                                // Quarter decimals are turned into fraction signs before they are
                                // stored: "3.75" becomes "3¾" and "12.5" becomes "12½".
                                Reglage = Reglage.Replace(".25", "¼");
                                Reglage = Reglage.Replace(".5", "½");
                                Reglage = Reglage.Replace(".75", "¾");
                                if ((ViewModel != null) && ViewModel.OutputControlItem != null)
                                {
                                    ViewModel.OutputControlItem.CustomerSetting = Reglage;
                                }
                            }
                            else
                            {
                                // The page closes in both cases; Quitter gets true only when a
                                // setting was found, so only then is it reported as validated.
                                await DisplayAlert("Résultat", "Il n'y a aucune correspondance pour ce réglage", "Ok");
                            }

                            // Dans tous les cas on sort, on signale si la sortie est due à une validation de réglage ou pas
                            Quitter(Reglage != null);
                        });
                    }
                    else if (wizards != null && wizards.ContainsKey(5))
                    {
                        // Shown when the calculation reply named another sheet; the page stays
                        // open for a new choice.
                        Device.BeginInvokeOnMainThread(() => { DisplayAlert("Résultat", "Le réglage n'est pas lié à la bonne fiche", "Ok"); });
                    }
                }
            }
        }
        
        /// <summary>
        /// Gestion de la sortie de la vue
        /// On invalide le réglage pour la vue précédente
        /// </summary>
        private void Quitter(bool onValidation = false)
        {
            // The toast confirms the item code and its new setting only on a validated close.
            if (onValidation && ViewModel.OutputControlItem != null)
            {
                BaseViewModel.DisplayInfoToaster("Article " + ViewModel.OutputControlItem.ItemCode
                                                 + " réglé à " + ViewModel.OutputControlItem.CustomerSetting,
                                                 3);
            }

            // The flag is set before GoBack is sent, so the previous view can read it along with
            // the view model.
            ViewModel.IsSettingValidated = onValidation;
            ViewModel.Navigator.NotifyNavigation(NavigationCommand.GoBack, ViewModel);
        }

        /// <summary>
        /// Gestion du click des wizards
        /// </summary>
        private void BtnWizard_Clicked(object obj, EventArgs args)
        {
            // Handles every plot button; the code is read back from the "(code) label" text
            // written by VisibiliteGrid, so "(12) Large" gives 12.
            Button b = obj as Button;
            if (wizards == null)
            {
                wizards = new SortedDictionary<int, int>();
            }
            int iCode = Convert.ToInt32(cUtilitaireEllevik.RecuperationEntre2Char(b.Text, '(', ')'));

            //CAS DE L'ENVOI VERS WIZARD 4 ET 5
            if (iWizard != 5)
            {
                //CAS 1 : Ajout d'un plot
                if (!wizards.ContainsKey(iWizard))
                {
                    // Every wizard below 5 goes here first: a new choice is stored, and exchange
                    // type 1 sends it.
                    wizards.Add(iWizard, iCode);
                    iTypeEchange = 1;
                    Task.Factory.StartNew(EchangeTcp);
                    return;
                }

                //CAS 2 : Cas d'une suppression ou remplacement
                
                bool testSuppr = false;

                List<KeyValuePair<int,int>> kvpSupp = new List<KeyValuePair<int,int>>();

                // The wizard was already answered: the loop finds its entry and, on a changed
                // code, collects it together with every later wizard.
                int iStart = 1;
                foreach (KeyValuePair<int, int> kvp in wizards)
                {
                    if (testSuppr)
                    {
                        kvpSupp.Add(kvp);
                    }

                    //Cas d'un remplacement
                    else if (kvp.Key == iWizard)
                    {
                        iStart = kvp.Key;

                        //test si l'utilisateur réinitialise le plot
                        //On la suppression
                        if (kvp.Value == iCode)
                        {
                            // The same code chosen again removes nothing; the choice is only sent
                            // again.
                            break;
                        }
                        //On la remplace
                        else
                        {
                            // From here every later entry is collected, because choices made after
                            // a changed wizard no longer hold.
                            testSuppr = true;
                            iPlot = iCode;
                            kvpSupp.Add(kvp);
                        }
                    }
                }

                // iStart is the found key, which is iWizard itself, since ContainsKey was true
                // above.
                iWizard = iStart;

                //Suppresion des wizards après iWizard
                if (testSuppr)
                {
                    foreach (KeyValuePair<int, int> kvp in kvpSupp)
                    {
                        // Example: {1:10, 2:20, 3:30} with wizard 2 changed to 25 removes keys 2
                        // and 3, then 2:25 is added, leaving {1:10, 2:25}.
                        wizards.Remove(kvp.Key);
                    }

                    //Cas particulier de r1
                    if (!wizards.ContainsKey(1) && iWizard == 1 || iWizard != 1)
                    {
                        wizards.Add(iWizard, iCode);
                    }
                }

                //Envoie Wizard 1 ou 2
                iTypeEchange = 1;
                Task.Factory.StartNew(EchangeTcp);
                return;
            }
            // On wizard 5 the choice is set or replaced, and the full set of stored choices is
            // sent for the calculation.
            wizards[iWizard] = iCode;
            iTypeEchange = 2;
            Task.Factory.StartNew(EchangeTcp);
        }

        /// <summary>
        /// Gestion du click du bouton de retour
        /// </summary>
        private void BtnRetour_Clicked(object obj, EventArgs args)
        {
            // S'il n'y a pas de wizards alors on quitte l'affichage
            if (wizards == null)
            {
                Quitter();
                return;
            }
            // prevWiz becomes the key just before iWizard in ascending order; keys {1,2,3,4} with
            // iWizard 4 give 3. If iWizard is not a key, it becomes the last key.
            int prevWiz = 0;
            foreach (KeyValuePair<int, int> kvp in wizards)
            {
                if (kvp.Key == iWizard)
                {
                    break;
                }
                prevWiz = kvp.Key;
            }
            // 0 means the current wizard is the first stored key, or nothing is stored, so Back
            // leaves the page.
            if (prevWiz == 0)
            {
                Quitter();
                return;
            }

            // Going back to wizard 1 or 2 asks again for the first list; the stored choices are
            // kept, so the earlier plot is highlighted.
            if (prevWiz == 1 || prevWiz == 2)
            {
                iWizard = 0;
                iTypeEchange = 0;
                Task.Factory.StartNew(EchangeTcp);
                return;
            }
            else if (prevWiz == 3)
            {
                // Finds the key stored before 3 and sends its choice again with type 1; the
                // reply's wiz tag then sets iWizard.
                int wiz = 0;
                foreach (KeyValuePair<int, int> kvp in wizards)
                {
                    if (kvp.Key == prevWiz)
                    {
                        break;
                    }
                    wiz = kvp.Key;
                }
                iWizard = wiz;
                iTypeEchange = 1;
                Task.Factory.StartNew(EchangeTcp);
                return;
            }
            else if (prevWiz == 4)
            {
                // Sends wizard 3's stored choice again.
                iWizard = 4 - 1;
                iTypeEchange = 1;
                Task.Factory.StartNew(EchangeTcp);
                return;
            }
        }

        /// <summary>
        /// Gestion du click du bouton de saisie manuelle du réglage via le bouton Ok du clavier
        /// </summary>
        private void BtnRegMan_Clicked(object sender, EventArgs e)
        {
            // On considère que la zone de texte contient un réglage en texte, on le remplace par un réglage en double.
            if (!String.IsNullOrWhiteSpace(tbxRegMan.Text))
            {
                // Dots are turned into commas, and the parse uses a comma separator, so "12.5" and
                // "12,5" both give 12.5 whatever the device culture.
                tbxRegMan.Text = tbxRegMan.Text.Replace('.', ',');
                double dblReglageManuel;
                if (Double.TryParse(tbxRegMan.Text, NumberStyles.Float, new NumberFormatInfo { NumberDecimalSeparator = "," }, out dblReglageManuel))
                {
                    iTypeEchange = 3;
                    Reglage = tbxRegMan.Text;
                    // The value is sent with a dot decimal, so "12,5" goes out as "12.5".
                    Reglage = Reglage.Replace(',', '.');
                    Task.Factory.StartNew(EchangeTcp);
                }
                else
                {
                    // Text that doesn't parse sends nothing, and the field keeps the
                    // comma-converted text.
                    DisplayAlert("Réglage manuel", "Le réglage doit être un nombre.", "OK");
                }
            }
        }
    }
}
