/*
 * A base for managers that holds the connection service and turns a server reply into a numeric
 * code plus a readable text. The check looks at the error first, then the warning, then the plain
 * result, and only an error or warning that carries a code is reported as one. A missing reply
 * gets its own text and code 0.
 */
using ZenraDor.Entities.Common;
using ZenraDor.Platform.Common.Connection;
using System;

namespace ZenraDor.Platform.Common.Manager
{
    public class BaseManager : IManager
    {        
        public BaseManager(IConnectionService  connService)
        {
            mConnectionService = connService;
        }

        public IConnectionService mConnectionService { get; set; }

       /// <summary>
       /// Returns the code and sets sMess. An error with code "12" and no message gives "Erreur
       /// retourné par Ellevik. Code Erreur : 12" and returns 12.
       /// </summary>
       protected virtual int ChekMessageConformity(BasicGetMessage blMessToCheck, out string sMess)
        {
            int iRetour = 0;

            sMess = string.Empty;

            if (blMessToCheck != null)
            {
                // An error without a code is passed over, so the reply falls through to the
                // warning or success branch.
                if (blMessToCheck.HasError && blMessToCheck.ReturnedError.HasErrorCode)
                {
                    if (blMessToCheck.ReturnedError.HasErrorMessage)
                    {
                        sMess = blMessToCheck.ReturnedError.Message + ". Code Erreur : " + blMessToCheck.ReturnedError.Code;
                    }
                    else
                    {
                        sMess = "Erreur retourné par Ellevik. Code Erreur : " + blMessToCheck.ReturnedError.Code;
                    }
                    iRetour = Convert.ToInt32(blMessToCheck.ReturnedError.Code);
                }
                else if (blMessToCheck.HasWarning && blMessToCheck.ReturnedWarning.HasCode)
                {
                    if (blMessToCheck.ReturnedWarning.HasMessage)
                    {
                        sMess = blMessToCheck.ReturnedWarning.Message ?? "";
                    }
                    else
                    {
                        sMess = "Avertissement retourné par Ellevik. Code avertissment : " + blMessToCheck.ReturnedWarning.Code;
                    }
                    iRetour = Convert.ToInt32(blMessToCheck.ReturnedWarning.Code);
                }
                else
                {
                    if (string.IsNullOrEmpty(blMessToCheck.Message))
                    {
                        sMess = "Succés !";
                    }
                    else
                    {
                        sMess = blMessToCheck.Message ?? "";
                    }
                    // With no error or warning, the reply's own ResultCode is returned and the
                    // text is its message or "Succés !".
                    iRetour = blMessToCheck.ResultCode;
                }
            }
            else
            {
                // A null reply still returns 0, the same code as a plain success, so callers must
                // also check the message.
                sMess = "Il n y a aucun message retourné par le serveur";
            }
            return iRetour;
        }



      
    }
}
