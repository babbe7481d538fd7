/*
 * Loads and synchronizes sale and rent inventory items under a parent code. Each public method
 * builds its own TimeOutContext from Settings and an InventoryItemPostMessage with a GetSale,
 * GetRent, SyncSale or SyncRent action. It then passes both to the inherited SendMessage overload
 * that takes a timeout context. The load methods use SocketTimeOutLoadInventory as the first
 * socket timeout and the sync methods use SocketTimeOutSyncInventory; the retry count, second
 * timeout and connection wait come from the same settings in all four.
 */
using System.Collections.Generic;

using ZenraDor.Entities.Inventory.Message;
using ZenraDor.Entities.Inventory;
using ZenraDor.Helpers;
using ZenraDor.Classes;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class InventoryItemMessageFactory : MessageFactory<InventoryItemPostMessage, InventoryItemGetMessage>
    {
        public InventoryItemGetMessage LoadSaleInventoryItem(int parentCode)
        {
            // Settings are read when the context is built, so a changed setting applies from the
            // next request onward.
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentative,
                SocketTimeOut1 = Settings.SocketTimeOutLoadInventory,
                SocketTimeOut2 = Settings.SocketTimeOut2,
                TempsAttenteConnexion = Settings.TempsAttenteConnexion
            };

            // No item list is passed, so the message carries an empty ItemCollection.
            InventoryItemPostMessage _PostMessageObject = BuildMessageParameter(parentCode, "InvItm", "GetSale");

            return SendMessage(_PostMessageObject, _TimeOutContext);
        }

        public InventoryItemGetMessage LoadRentInventoryItem(int parentCode)
        {
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentative,
                SocketTimeOut1 = Settings.SocketTimeOutLoadInventory,
                SocketTimeOut2 = Settings.SocketTimeOut2,
                TempsAttenteConnexion = Settings.TempsAttenteConnexion
            };

            // Identical to the sale load except for the GetRent action.
            InventoryItemPostMessage _PostMessageObject = BuildMessageParameter(parentCode, "InvItm", "GetRent");

            return SendMessage(_PostMessageObject, _TimeOutContext);
        }


        public InventoryItemGetMessage SynchInvSale(int parentCode, List<InvItmToSyncEntity> invToSynch)
        {
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentative,
                SocketTimeOut1 = Settings.SocketTimeOutSyncInventory,
                SocketTimeOut2 = Settings.SocketTimeOut2,
                TempsAttenteConnexion = Settings.TempsAttenteConnexion
            };

            // invToSynch is forwarded as given; a null list becomes an empty ItemCollection in
            // BuildMessageParameter.
            InventoryItemPostMessage _PostMessageObject = BuildMessageParameter(parentCode, "InvItm", "SyncSale", invToSynch);

            return SendMessage(_PostMessageObject, _TimeOutContext);
        }

        public InventoryItemGetMessage SynchInvRent(int parentCode, List<InvItmToSyncEntity> invToSynch)
        {
            TimeOutContext _TimeOutContext = new TimeOutContext()
            {
                SocketNbTentative = Settings.SocketNbTentative,
                SocketTimeOut1 = Settings.SocketTimeOutSyncInventory,
                SocketTimeOut2 = Settings.SocketTimeOut2,
                TempsAttenteConnexion = Settings.TempsAttenteConnexion
            };

            InventoryItemPostMessage _PostMessageObject = BuildMessageParameter(parentCode, "InvItm", "SyncRent", invToSynch);

            return SendMessage(_PostMessageObject, _TimeOutContext);
        }

        /// <summary>
        /// Builds the message from the action, parent code and item list. A null list is replaced
        /// with a new empty one, so ItemCollection is never null.
        /// </summary>
        private InventoryItemPostMessage BuildMessageParameter(
                                                                int parentCode,
                                                                string msgFlag = "InvItm",
                                                                string msgAction = "",
                                                                List<InvItmToSyncEntity> invToSynch = null
                                                              )
        {
            if (invToSynch == null)
            {
                invToSynch = new List<InvItmToSyncEntity>();
            }

            return new InventoryItemPostMessage()
            {
                ActionName = msgAction,
                CodeParent = parentCode,
                ItemCollection = invToSynch
            };
        }
    }
}
