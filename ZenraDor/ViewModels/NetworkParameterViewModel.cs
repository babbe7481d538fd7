/*
 * Drives a page where the user finds or types a server IP address and associates the device with a
 * store on that server. A search asks the network service for reachable addresses and rebuilds
 * ConnectionList, a header row followed by one row per address. For each valid address whose
 * server name is not yet known, it queues a background lookup that later fills that row from the
 * UI thread. Plugging an address checks the IP, warns if the server differs from the previous one,
 * then fetches its stores. A single store completes the association; several open a list selector,
 * whose choice comes back through SetSelectedEntity and is associated with InputIpAddress.
 * ResetData must run before a search, since it creates ConnectionList and DbNameRunningTasks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Magasin;
using ZenraDor.Entities.NetworkParameter;
using ZenraDor.Entities.NetworkParameters;
using ZenraDor.Helpers;
using ZenraDor.Platform.Common;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.ViewModels.ListEntitySelectorInterfaces;
using Xamarin.Forms;

namespace ZenraDor.ViewModels
{
    public class NetworkParameterViewModel : BaseViewModel, IListEntitySelectorClient
    {
        /// <summary>
        /// Stores offered to the list selector when a server returns more than one; filled by
        /// DisplayChangeMagsPageAsync and read back through GetCollectionEntity.
        /// </summary>
        private List<BaseEntity> collectionEntityToChooseFrom;

        private ObservableCollection<ConnectionModel> connectionList;

        private string inputIpAddress;

        public NetworkParameterViewModel(INavigationMediator navigationItem) : base(navigationItem)
        {
            this.Title = "Sélectionner une connexion";
        }

        public NetworkParameterViewModel(INavigationMediator navigationItem, IConnectionService connService) : base(navigationItem, connService)
        {
            this.Title = "Sélectionner une connexion";
            // Only this constructor sets EllevikConnManager and networkServiceInterface, which
            // every command relies on; the cast throws InvalidCastException if connService is
            // another IConnectionService implementation.
            this.EllevikConnManager = (EllevikConnection)connService;
            this.networkServiceInterface = EllevikConnManager.GetNetworkServiceInterface();
        }

        private EllevikConnection EllevikConnManager { get; set; }

        private INetworkService networkServiceInterface { get; set; }

        [DataMember]
        public ObservableCollection<ConnectionModel> ConnectionList
        {
            get
            {
                return this.connectionList;
            }
            set
            {
                if (this.connectionList != value)
                {
                    this.connectionList = value;
                    this.OnPropertyChanged("ConnectionList");
                }
            }
        }

        [DataMember]
        public string InputIpAddress
        {
            get
            {
                return inputIpAddress;
            }
            set
            {
                if (this.inputIpAddress != value)
                {
                    this.inputIpAddress = value;
                    this.OnPropertyChanged("InputIpAddress");
                }
            }
        }

        public ICommand SearchCmd { get; private set; }

        public ICommand ConnectionSelectedCmd { get; private set; }

        public ICommand ConnectionPlugedCmd { get; private set; }

        /// <summary>
        /// Background server-name lookups keyed by IP; the key check in IsDbNameTaskIsNeeded keeps
        /// Add from receiving a duplicate IP while a lookup for it is still running.
        /// </summary>
        public Dictionary<string, Task> DbNameRunningTasks { get; set; }

        protected override void BindCommands()
        {
            base.BindCommands();
            SearchCmd = new Command(async () =>
            {
                await this.SearchConnectionTask();
            });
            // The can-execute predicate rejects null and the header row, so tapping the column
            // titles does nothing.
            ConnectionSelectedCmd = new Command<ConnectionModel>(async (ConnectionModel connMod) =>
            {
                if (connMod != null)
                {
                    // The address is stored before plugging because SetSelectedEntity later reads
                    // InputIpAddress when the server offers several stores.
                    this.InputIpAddress = connMod.ConnectionInfos.ServerInformations.IpAddress;
                    await this.PlugConnectionAsync(connMod.ConnectionInfos.ServerInformations.IpAddress);
                }
            }, (ConnectionModel connModel) => { return connModel != null && !connModel.IsHeader; });
            ConnectionPlugedCmd = new Command<string>(async (string sAdress) =>
            {
                await this.PlugConnectionAsync(sAdress);
            });
        }

        /// <summary>
        /// The outcome is reported only through toasts, alerts and navigation, never returned;
        /// every failure branch ends with an error toast, using a default text when the service
        /// gave no message.
        /// </summary>
        private async Task PlugConnectionAsync(string sServerIp)
        {
            string errorMsg = string.Empty;
            (enumAssoServeurState state, List<MagasinEntity> lMag, string message) resultFunc = (enumAssoServeurState.Error, null, string.Empty);
            (bool isSameServer, string message) resultIsSameServerFunc = (false, string.Empty);
            if (networkServiceInterface.CheckIpAddress(sServerIp, out errorMsg))
            {
                UserDialogs.Instance.ShowLoading("Demande Id serveur ...");
                // An empty message means the server answered; any text is treated as an error and
                // stops the flow before the store request.
                resultIsSameServerFunc = await EllevikConnManager.IsSameServer(sServerIp);
                UserDialogs.Instance.HideLoading();
                if (string.IsNullOrEmpty(resultIsSameServerFunc.message))
                {
                    if (!resultIsSameServerFunc.isSameServer)
                        DisplayWarningToaster("Attention ! Vous êtes sur un nouveau serveur !");
                    UserDialogs.Instance.ShowLoading("Demande de magasin en cours ...");
                    resultFunc = await EllevikConnManager.FindMagToAssociateWithAsync(sServerIp);
                    UserDialogs.Instance.HideLoading();
                    if (resultFunc.lMag != null)
                    {
                        // Exactly one store: the association has already been attempted by
                        // FindMagToAssociateWithAsync, so this only reports the state and leaves
                        // the page; other states besides Succes and PstNotAllowed still navigate
                        // back without a message.
                        if (resultFunc.lMag.Count == 1)
                        {
                            if (resultFunc.state == enumAssoServeurState.Succes)
                            {
                                DisplayInfoToaster("L'appareil est connecté. " + EllevikConnManager.GetInfo());
                            }
                            else if (resultFunc.state == enumAssoServeurState.PstNotAllowed)
                            {
                                await UserDialogs.Instance.AlertAsync(resultFunc.message);
                            }
                            await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                        }
                        else if (resultFunc.lMag.Count > 1)
                        {
                            await DisplayChangeMagsPageAsync(resultFunc.lMag);
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(resultFunc.message))
                            resultFunc.message = "Impossible de récupérer le ou les magasins disponnible sur le serveur à l'adresse ip " + sServerIp;
                        DisplayErrorToaster(resultFunc.message);
                    }
                }
                else
                {
                    DisplayErrorToaster(resultIsSameServerFunc.message);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(errorMsg))
                    errorMsg = "L'adresse ip " + sServerIp + " est invalide";
                DisplayErrorToaster(errorMsg);
            }
        }

        /// <summary>
        /// The selector displays NameEntity, so each store's Libelle is copied into it before the
        /// list is handed over.
        /// </summary>
        private async Task DisplayChangeMagsPageAsync(List<MagasinEntity> lMags)
        {
            List<BaseEntity> lBaseEntity = new List<BaseEntity>();
            foreach (var item in lMags)
            {
                item.NameEntity = item.Libelle;
                lBaseEntity.Add(item);
            }
            this.SetCollectionEntity(lBaseEntity);
            await Navigator.NotifyNavigation(NavigationCommand.ListEntitySelector, this);
        }

        /// <summary>
        /// The loading dialog is hidden once the lookups have been started, not when they finish;
        /// their results arrive afterwards.
        /// </summary>
        private async Task SearchConnectionTask()
        {
            UserDialogs.Instance.ShowLoading("Recherche en cours...");

            string error;
            List<string> availableAddresses = new List<string>();
            try
            {
                availableAddresses = await networkServiceInterface.FindAvailableConnectionAsync();
            }
            catch (Exception ex)
            {
                DisplayErrorToaster("Recherche impossible : " + ex.Message);
            }
            // The list must be rebuilt before the loop, because IsDbNameTaskIsNeeded looks up each
            // address in ConnectionList with First and would throw if the row were missing.
            UpdateConnectionList(availableAddresses);

            foreach (var ip in availableAddresses)
            {
                // Addresses that fail CheckIpAddress get a row but no lookup; the error text is
                // discarded.
                if (networkServiceInterface.CheckIpAddress(ip, out error) && IsDbNameTaskIsNeeded(ip))
                {
                    DbNameRunningTasks.Add(ip, BuildGetDbNameTask(ip));
                }
            }

            RunGetDbName();

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Returns a cold task (status Created) so it can be stored first and started later by
        /// RunGetDbName; blocking on Result is acceptable because the body runs on a thread-pool
        /// thread once started.
        /// </summary>
        private Task BuildGetDbNameTask(string targetIp)
        {
            return new Task(() => {
                (BaseEntity foundedEntity, string message) resultInfo = this.EllevikConnManager.GetServerInfo(targetIp).Result;
                ConnectionEntity connectionInfo = resultInfo.foundedEntity as ConnectionEntity;
                if (connectionInfo != null)
                {
                    // ConnectionList is bound to the UI, so the matching row is replaced on the
                    // main thread; if a later search removed that IP the result is silently
                    // dropped.
                    Device.BeginInvokeOnMainThread(() => {
                        ConnectionModel foundedIpModel = ConnectionList.FirstOrDefault((ConnectionModel c) => { return string.Compare(c.ConnectionInfos.ServerInformations.IpAddress, targetIp) == 0; });
                        if (foundedIpModel != null)
                        {
                            foundedIpModel.ConnectionInfos = connectionInfo;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Starts only tasks still in Created state, so lookups already running from an earlier
        /// search are not started twice.
        /// </summary>
        private void RunGetDbName()
        {
            foreach (var task in DbNameRunningTasks.Values)
            {
                if (task.Status == TaskStatus.Created)
                {
                    task.Start();
                }
            }
        }

        /// <summary>
        /// Returns true only when the row for ip has no DbName and no lookup is running for it; for
        /// example, a known name gives false, an unknown name with a running task gives false, and
        /// an unknown name with no task gives true.
        /// </summary>
        private bool IsDbNameTaskIsNeeded(string ip)
        {
            bool result = true;
            bool isDbNameKnown = !string.IsNullOrEmpty(this.ConnectionList.First((ConnectionModel c) => { return string.Compare(c.ConnectionInfos.ServerInformations.IpAddress, ip) == 0; }).ConnectionInfos.DbName);
            if (!isDbNameKnown)
            {
                Task existingTask;
                if (DbNameRunningTasks.TryGetValue(ip, out existingTask))
                {
                    // A finished, faulted or cancelled task is removed before returning true so
                    // that the Add in SearchConnectionTask does not hit an existing key.
                    if (existingTask.IsCompleted || existingTask.IsFaulted || existingTask.IsCanceled) { DbNameRunningTasks.Remove(ip); return true; }
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// First call builds the list and the task dictionary; later calls keep the list and any
        /// still-running lookups, dropping only finished tasks so their IPs can be queried again.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            this.InputIpAddress = string.Empty;
            if (this.ConnectionList == null)
            {
                this.InitializeConnectionList();
                DbNameRunningTasks = new Dictionary<string, Task>();
            }
            else
            {
                foreach (var comp in DbNameRunningTasks.Where((KeyValuePair<string, Task> kvp) => { return kvp.Value.IsCompleted || kvp.Value.IsCanceled || kvp.Value.IsFaulted; }).ToList())
                {
                    DbNameRunningTasks.Remove(comp.Key);
                }
            }
        }

        /// <summary>
        /// Seeds the list with the header and, when an IP from the last session is stored in
        /// Settings, a row restored from the saved server name and store label.
        /// </summary>
        private void InitializeConnectionList()
        {
            ConnectionList = new ObservableCollection<ConnectionModel>
            {GetConnectionListHeader()};
            if (!string.IsNullOrEmpty(Settings.IpDernierPoste))
            {
                ServerInfo serverInfo = new ServerInfo(Settings.IpDernierPoste, "", Settings.LibelleDernierMag);
                ConnectionList.Add(new ConnectionModel()
                {
                    BackgroundColor = Color.FromHex("FFFFFF"),
                    IsHeader = false,
                    ConnectionInfos = new ConnectionEntity()
                    {
                        DbName = Settings.NomDernierPoste,
                        ServerInformations = serverInfo,
                        LstMag = new List<MagasinEntity> { serverInfo.SelectedMagasin },
                        Version = 2
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds the rows in place, reusing the same ObservableCollection when it exists so
        /// bindings stay attached.
        /// </summary>
        private void UpdateConnectionList(List<string> availableAddresses)
        {
            ConnectionModel currentSelectedConnection = null;
            List<ConnectionModel> copySavedList = null;
            if (ConnectionList != null)
            {
                // A snapshot is taken before Clear so rows already known by IP keep their DbName,
                // store list and Version across searches.
                copySavedList = new List<ConnectionModel>(ConnectionList);
                ConnectionList.Clear();
            }
            else
            {
                ConnectionList = new ObservableCollection<ConnectionModel>();
            }
            ConnectionList.Add(GetConnectionListHeader());
            
            if (availableAddresses.Any())
            {
                foreach (string address in availableAddresses)
                {
                    if (copySavedList != null)
                    {
                        // Matches by exact IP string; an address seen for the first time gets an
                        // empty DbName, an empty store list and Version 2, which makes it eligible
                        // for a server-name lookup.
                        currentSelectedConnection = copySavedList.FirstOrDefault((ConnectionModel i) => { return string.Compare(i.ConnectionInfos.ServerInformations.IpAddress, address) == 0; });
                    }
                    ServerInfo serveurInfo = new ServerInfo(address, "", "");
                    ConnectionModel newConnection = new ConnectionModel
                    {
                        ConnectionInfos = new ConnectionEntity()
                        {
                            ServerInformations = serveurInfo,
                            DbName = currentSelectedConnection == null ? string.Empty : currentSelectedConnection.ConnectionInfos.DbName,
                            LstMag = currentSelectedConnection == null ? new List<MagasinEntity>() : currentSelectedConnection.ConnectionInfos.LstMag,
                            Version = currentSelectedConnection == null ? 2 : currentSelectedConnection.ConnectionInfos.Version
                        },
                        BackgroundColor = ((this.ConnectionList.Count % 2) == 0 ? Color.FromHex("EEEEEE") : Color.FromHex("FFFFFF")),
                        IsHeader = false
                    };
                    ConnectionList.Add(newConnection);
                }
            }
        }

        /// <summary>
        /// The header reuses the row fields to carry the column titles and is marked IsHeader so it
        /// cannot be selected.
        /// </summary>
        private ConnectionModel GetConnectionListHeader()
        {
            ServerInfo serveurInfo = new ServerInfo()
            {
                IpAddress = "Adresses IP disponibles"
            };

            ConnectionEntity entityInfo = new ConnectionEntity()
            {
                ServerInformations = serveurInfo,
                DbName = "Nom serveur"
            };

            return new ConnectionModel
            {
                ConnectionInfos = entityInfo,
                IsHeader = true
            };
        }

        public List<BaseEntity> GetCollectionEntity()
        {
            return this.collectionEntityToChooseFrom;
        }

        /// <summary>
        /// Whatever list was held before is emptied, and the field is then pointed at the caller's
        /// list.
        /// </summary>
        public void SetCollectionEntity(List<BaseEntity> collectionEntity)
        {
            if (this.collectionEntityToChooseFrom != null)
            {
                this.collectionEntityToChooseFrom.Clear();
            }
            else
            {
                this.collectionEntityToChooseFrom = new List<BaseEntity>();
            }
            this.collectionEntityToChooseFrom = collectionEntity;
        }

        /// <summary>
        /// Receives the entry chosen in the selector and associates it with the server at
        /// InputIpAddress; a null entity does nothing, and a non-store entity shows an error.
        /// </summary>
        public async Task SetSelectedEntity(BaseEntity selectedEntity)
        {
            string errorMsg = string.Empty;
            (enumAssoServeurState associationState, string errorMsg) resultFunc = (enumAssoServeurState.Error, string.Empty);
            ServerInfo addressWithSelectedMag = null;
            if (selectedEntity != null)
            {
                MagasinEntity selectedMag = selectedEntity as MagasinEntity;
                if (selectedMag != null)
                {
                    addressWithSelectedMag = new ServerInfo()
                    {
                        IpAddress = InputIpAddress,
                        SelectedMagasin = selectedMag
                    };
                    resultFunc = await EllevikConnManager.SetAssociationToMagAsync(addressWithSelectedMag);
                    // Success and PstNotAllowed both leave the page; an Error keeps the user on it
                    // with a message built from the store label when the service sent none.
                    if (resultFunc.associationState == enumAssoServeurState.Succes)
                    {
                        DisplayInfoToaster("L'appareil est connecté " + EllevikConnManager.GetInfo());
                        await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                    }
                    else if (resultFunc.associationState == enumAssoServeurState.PstNotAllowed)
                    {
                        await UserDialogs.Instance.AlertAsync(resultFunc.errorMsg);
                        await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                    }
                    else if (resultFunc.associationState == enumAssoServeurState.Error)
                    {
                        if (string.IsNullOrEmpty(resultFunc.errorMsg))
                            resultFunc.errorMsg = "Impossible d'associer le magasin " + addressWithSelectedMag.SelectedMagasin.Libelle + " avec le Pocket";
                        DisplayErrorToaster(resultFunc.errorMsg);
                    }
                }
                else
                {
                    DisplayErrorToaster("Impossible de convertir l'objet séléctionné");
                }
            }
        }
    }
}
