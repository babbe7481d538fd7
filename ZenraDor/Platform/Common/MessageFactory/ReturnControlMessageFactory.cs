using ZenraDor.Entities.ReturnControl;
using ZenraDor.Entities.ReturnControl.Message;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class ReturnControlMessageFactory : MessageFactory<ReturnControlPostMessage, ReturnControlEntity>
    {
        /// <summary>
        /// Méthode qui va annuler un retour
        /// </summary>
        /// <param name="itmToCancel">l'entité du retour a annuler</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ReturnControlEntity CancelReturn(ReturnControlItmEntity itmToCancel)
        {
            // This resolves to the entity overload, so the whole itmToCancel entity goes out as
            // ItmToReturn, not just its code.
            ReturnControlPostMessage msg = BuildMessageParameter("annule", itmToCancel);           

            return SendMessage(msg);
        }


        /// <summary>
        /// Méthode qui va scanner un item passé en retour
        /// </summary>
        /// <param name="sCode">Le code de l'item scanné</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ReturnControlEntity AddReturnedItem(string sCode, ReturnControlItmEntity prevItmReturned = null)
        {            
            // An empty action marks the plain scan. Only the rent sheet code of the previous item
            // is carried over.
            ReturnControlPostMessage msg = BuildMessageParameter("", sCode, prevItmReturned);
           

            return SendMessage(msg);
        }

        /// <summary>
        /// Méthode qui va scanner un item passé en retour
        /// </summary>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public ReturnControlEntity AddReturnedItemConfirm(ReturnControlItmEntity itmToReturn)
        {
            ReturnControlPostMessage msg = BuildMessageParameter("confirm", itmToReturn);


            return SendMessage(msg);
        }

        /// <summary>
        /// Wraps the scanned code in a new entity. The previous item is sent only when it has a
        /// RentSheet, and then only its RentSheetCode.
        /// </summary>
        private ReturnControlPostMessage BuildMessageParameter(string msgAction, string sCode, ReturnControlItmEntity prevItmReturned = null)
        {
            ReturnControlPostMessage blMsg = new ReturnControlPostMessage();
            blMsg.ActionName = msgAction;
            blMsg.ItmToReturn = new ReturnControlItmEntity
            {
                Code = sCode
            };

            if(prevItmReturned?.RentSheet != null)
            {
                blMsg.PreviousItemReturned = new ReturnControlItmEntity()
                {
                    RentSheet = new RentSheetEntity { RentSheetCode = prevItmReturned.RentSheet.RentSheetCode }
                };
            }

            return blMsg;
        }

        /// <summary>
        /// The caller's entity is sent as is, so every field it holds is serialised.
        /// </summary>
        private ReturnControlPostMessage BuildMessageParameter(string msgAction, ReturnControlItmEntity itmToReturn, ReturnControlItmEntity prevItmReturned = null)
        {
            ReturnControlPostMessage blMsg = new ReturnControlPostMessage();
            blMsg.ActionName = msgAction;
            blMsg.ItmToReturn = itmToReturn;

            if (prevItmReturned != null)
            {
                blMsg.PreviousItemReturned = new ReturnControlItmEntity()
                {
                    RentSheet = new RentSheetEntity { RentSheetCode = prevItmReturned.RentSheet.RentSheetCode }
                };
            }

            return blMsg;
        }
    }
}
