using ZenraDor.Entities.Common;
using ZenraDor.Entities.OutputControl;
using System;
using System.Collections.Generic;

namespace ZenraDor.Platform.Common.MessageFactory
{
    /// <summary>
    /// Requests on Skiman sheets. Parameters is a flat list in which each key is immediately
    /// followed by its value, starting with "codeSkiman" and the sheet code.
    /// </summary>
    public class OutputControlMessageFactory : MessageFactory<BasicPostMessage, OutputControlEntity>
    {

        /// <summary>
        /// Méthode qui mettra en sortie physique un article sur la fiche Skiman passée en paramètre
        /// </summary>
        /// <param name="skimanSheetCode">Code de fiche Skiman</param>
        /// <param name="customerCode">Code Client</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public OutputControlEntity AddItemOnSkimanSheet(string skimanSheetCode, string itemCode, string customerCode = "", string customerName = "", string bookingCode = "", string sIndexItm = "")
        {
            // Optional fields are added only when non-empty, and "ean" is always last. For
            // example, a booking "B7" and item "123" give: codeSkiman, S1, codeResa, B7, ean, 123.
            BasicPostMessage msg = BuildMessageParameter(skimanSheetCode, "PoiSor", "");

            if (!string.IsNullOrEmpty(customerName))
            {
                msg.Parameters.Add("prenom");
                msg.Parameters.Add(customerName);
            }
            if (!string.IsNullOrEmpty(bookingCode))
            {
                msg.Parameters.Add("codeResa");
                msg.Parameters.Add(bookingCode);
            }
            if (!string.IsNullOrEmpty(customerCode))
            {
                msg.Parameters.Add("codeClient");
                msg.Parameters.Add(customerCode);
            }
            if (!string.IsNullOrEmpty(sIndexItm))
            {
                msg.Parameters.Add("indiceSkiman");
                msg.Parameters.Add(sIndexItm);
            }

            msg.Parameters.Add("ean");
            msg.Parameters.Add(itemCode);


            OutputControlEntity blRetour = SendMessage(msg);

            //if there is an error and wa had no warning
            if (SendProcessOk)
            {
                if (blRetour.HasError)
                {
                    SendProcessOk = false;
                }
                else if (blRetour.HasWarning && string.IsNullOrEmpty(blRetour.ItemCode))
                {
                    SendProcessOk = false;
                    blRetour.ReturnedError = new ErrorEntity()
                    {
                        Message = blRetour.WarningMessage.Trim('\n'),
                        Code = "1"
                    };
                }
            }
            return blRetour;
        }


        /// <summary>
        /// Méthode qui supprimera d'une fiche Skiman un article de la fiche Skiman passé en paramètre
        /// </summary>
        /// <param name="skimanSheetCode">Code de fiche Skiman</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public OutputControlEntity DeleteSkimanSheetItem(string skimanSheetCode, string itemCode)
        {
            BasicPostMessage msg = BuildMessageParameter(skimanSheetCode, "PoiSor", "suppr");
            msg.Parameters.Add("ean");
            msg.Parameters.Add(itemCode);

            OutputControlEntity blRetour = SendMessage(msg);

            //if there is an error and wa had no warning
            if (SendProcessOk && blRetour.HasError)
            {
                SendProcessOk = false;
            }
            return blRetour;
        }

        /// <summary>
        /// Méthode qui lie une carte de suivi à la fiche Skiman passée en paramètre
        /// </summary>
        /// <param name="skimanSheetCode">Code de fiche Skiman</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public OutputControlEntity LinkFollowingCardToSkimanSheet(string skimanSheetCode, string followingCardNumber, string customerCode)
        {
            // The root here is "LinkFollowingCard", while "xmlMainTag" carries "PoiSor". The sheet
            // code is sent twice: once under "codeSkiman" from the builder and again under
            // "codeFicheSkiman".
            BasicPostMessage msg = BuildMessageParameter(skimanSheetCode, "LinkFollowingCard", "");
            msg.Parameters.Add("idCarte");
            msg.Parameters.Add(followingCardNumber);
            msg.Parameters.Add("codeFicheSkiman");
            msg.Parameters.Add(skimanSheetCode);
            msg.Parameters.Add("codeClient");
            msg.Parameters.Add(customerCode);

            msg.Parameters.Add("xmlMainTag");
            msg.Parameters.Add("PoiSor");



            return SendMessage(msg);
        }

        /// <summary>
        /// Méthode qui supprimera une fiche Skiman
        /// </summary>
        /// <param name="skimanSheetCode">Code de fiche Skiman</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public OutputControlEntity DeleteSkimanSheet(string skimanSheetCode)
        {
            // Root becomes "DeleteSkimanSheet" and ActionName stays empty.
            BasicPostMessage msg = BuildMessageParameter(skimanSheetCode, "DeleteSkimanSheet");
            //c'est pas une typo, c'est en dur dans l'entité qui fait le message à envoyer
            msg.Parameters.Add("xmlMainTag");
            msg.Parameters.Add("PoiSor");



            return SendMessage(msg);
        }

        /// <summary>
        /// Méthode qui va indiquer qu'une fiche Skiman est complète
        /// </summary>
        /// <param name="skimanSheetCode">Code de fiche Skiman</param>
        /// <returns>Entité de retour qui ne contient pas d'erreur si tous a marché</returns>
        public OutputControlEntity ValidSkimanSheet(string skimanSheetCode, string customerName = "", IEnumerable<string> missingNameIndices = null)
        {
            BasicPostMessage msg = BuildMessageParameter(skimanSheetCode, "PoiSor", "valide");


            // Name and indices go together: both are sent only when the name is non-empty and the
            // list is non-null. Indices are joined with ";", so 1 and 3 give "1;3". An empty list
            // sends an empty value.
            if (!string.IsNullOrEmpty(customerName) && missingNameIndices != null)
            {
                msg.Parameters.Add("prenom");
                msg.Parameters.Add(customerName);
                msg.Parameters.Add("indices");
                msg.Parameters.Add(string.Join(";", missingNameIndices));
            }



            return SendMessage(msg);
        }

        /// <summary>
        /// Every message begins with the "codeSkiman" pair, so callers only append further
        /// key/value pairs.
        /// </summary>
        private BasicPostMessage BuildMessageParameter(string skimanSheetCode, string msgFlag = "PoiSor", string msgAction = "")
        {
            return new BasicPostMessage()
            {
                Root = msgFlag,
                ActionName = msgAction,
                Parameters = new List<string>()
                {
                    "codeSkiman",skimanSheetCode
                }
            };
        }
    }
}
