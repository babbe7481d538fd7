/*
 * Synchronizes stored lists and their items in two requests. SynchronizeFullList first sends the
 * lists with SyncList. It then copies each returned list's EllevikId onto items whose
 * ParentEllevikId is not yet set, and sends the items with SyncDetails. Both single-step methods
 * treat any ResultCode other than 1 as failure, clearing SendProcessOk and setting ErrorMessage
 * from the response message or a fixed text. Later steps run only while SendProcessOk stays true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZenraDor.Entities.StoredList;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class StoredListMessageFactory : MessageFactory<ListCollectionPostMessage, ListCollectionGetMessage>
    {
        public ListCollectionGetMessage SynchronizeFullList(List<StoredListEntity> storedLists, List<StoredListItemEntity> storedItems)
        {
            // The lists are synchronized first because the items take their parent's EllevikId
            // from this response.
            ListCollectionGetMessage response = SynchronizeList(storedLists);

            if (SendProcessOk)
            {
                if (storedItems != null && storedItems.Count > 0)
                {
                    List<StoredListEntity> allStoredList = response.ListCollection;

                    // Only items with a ParentEllevikId of zero or less are filled in, and First
                    // throws if no returned list has an Id equal to the item's ParentId. For
                    // example, an item with ParentId 3 takes the EllevikId of the returned list
                    // whose Id is 3.
                    foreach (StoredListItemEntity item in storedItems.Where(i => i.ParentEllevikId <= 0))
                    {
                        item.ParentEllevikId = allStoredList.First(l => l.Id == item.ParentId).EllevikId;
                    }

                    // The details response replaces the list response, so the list collection is
                    // copied back onto it below when this step succeeds.
                    response = SynchronizeDetails(storedItems);

                    if (SendProcessOk)
                    {
                        response.ListCollection = allStoredList;
                    }
                }
            }

            return response;
        }

        public ListCollectionGetMessage SynchronizeList(List<StoredListEntity> storedLists)
        {
            ListCollectionPostMessage _PostMessageObject = new ListCollectionPostMessage()
            {
                ActionName = "SyncList",

                ItemCollection = null,
                ListCollection = storedLists
            };

            ListCollectionGetMessage response = SendMessage(_PostMessageObject);

            if (SendProcessOk)
            {
                // Any ResultCode other than 1 counts as failure, even while SendProcessOk is still
                // true after sending.
                if (response.ResultCode != 1)
                {
                    SendProcessOk = false;

                    if (!string.IsNullOrEmpty(response.Message))
                    {
                        this.ErrorMessage = response.Message;
                    }
                    else
                    {
                        this.ErrorMessage = "Erreur durant la synchronisation des listes avec ellevik";
                    }

                }
            }

            return response;
        }

        public ListCollectionGetMessage SynchronizeDetails(List<StoredListItemEntity> storedItems)
        {
            ListCollectionPostMessage _PostMessageObject = new ListCollectionPostMessage()
            {
                ActionName = "SyncDetails",

                ItemCollection = storedItems,
                ListCollection = null
            };

            ListCollectionGetMessage response = SendMessage(_PostMessageObject);

            if (SendProcessOk)
            {
                if (response.ResultCode == 1)
                {
                    foreach (StoredListItemEntity item in response.ItemCollection)
                    {
                        // On success each returned item's CurrentState is filled by casting its
                        // RawCurrentState to StoredListItemState.
                        item.CurrentState = (StoredListItemState)item.RawCurrentState;
                    }
                }
                else
                {
                    SendProcessOk = false;

                    if (!String.IsNullOrEmpty(response.Message))
                    {
                        this.ErrorMessage = response.Message;
                    }
                    else
                    {
                        this.ErrorMessage = "Erreur durant la synchronisation des listes avec ellevik";
                    }

                }
            }

            return response;
        }


    }
}
