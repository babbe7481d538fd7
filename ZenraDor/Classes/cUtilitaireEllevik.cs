using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Threading.Tasks;

using Sockets.Plugin;

using ZenraDor.Helpers;

namespace ZenraDor.Classes
{
    /// <summary>
    /// Outils d'échange avec le serveur Ellevik : envoi et réception TCP, construction et lecture des messages XML.
    /// Trame TCP : le texte du message en UTF-8 suivi d'un octet 0 ; la réponse est lue jusqu'à ce que le serveur ferme la connexion.
    /// </summary>
    public static class cUtilitaireEllevik
    {
        #region Echange TCP

        /// <summary>
        /// Envoie un message au serveur et attend sa réponse (appel bloquant)
        /// </summary>
        /// <param name="client">Le socket à utiliser, l'appelant le déconnecte après l'échange</param>
        /// <param name="sIp">Adresse ip du serveur</param>
        /// <param name="iPort">Port du serveur</param>
        /// <param name="sMessage">Le message à envoyer</param>
        /// <param name="bConnecte">Passe à vrai dès que la connexion est établie</param>
        /// <param name="sReponse">La réponse complète du serveur</param>
        /// <param name="timeOutContext">Tentatives et temps d'attente (ms), ceux des paramètres si null</param>
        /// <exception cref="TaskCanceledException">Le serveur ne répond pas dans les temps</exception>
        public static void EnvoieReceptionTCP(TcpSocketClient client, string sIp, int iPort, string sMessage, ref bool bConnecte, ref string sReponse, ITimeOutContext timeOutContext = null)
        {
            // Without a context, values are read from Settings on every call, so a settings change
            // applies to the next exchange.
            ITimeOutContext ctx = timeOutContext;
            if (ctx == null)
            {
                ctx = new TimeOutContext()
                {
                    SocketNbTentative = Settings.SocketNbTentative,
                    SocketTimeOut1 = Settings.SocketTimeOut1,
                    SocketTimeOut2 = Settings.SocketTimeOut2,
                    TempsAttenteConnexion = Settings.TempsAttenteConnexion
                };
            }

            // Stays false if Connexion throws, which lets the caller tell a connection failure
            // from a failure after connecting.
            bConnecte = false;
            Connexion(client, sIp, iPort, ctx);
            bConnecte = true;

            // Envoi du message suivi de l'octet de fin
            byte[] tbMessage = Encoding.UTF8.GetBytes(sMessage ?? string.Empty);
            // A new array is zero-filled, so the final end byte needs no write. Example: "<a/>" is
            // 4 bytes and the frame is 5, ending in 0. A null message sends the 0 alone.
            byte[] tbTrame = new byte[tbMessage.Length + 1];
            Array.Copy(tbMessage, tbTrame, tbMessage.Length);
            client.WriteStream.Write(tbTrame, 0, tbTrame.Length);
            client.WriteStream.Flush();

            // The socket is left connected; the caller disconnects it.
            sReponse = Reception(client, sIp, ctx);
        }

        /// <summary>
        /// Etablit la connexion en autant de tentatives que prévu
        /// </summary>
        private static void Connexion(TcpSocketClient client, string sIp, int iPort, ITimeOutContext ctx)
        {
            Exception exDerniere = null;
            // Zero or a negative count still makes one attempt.
            int iNbTentative = Math.Max(1, ctx.SocketNbTentative);

            for (int i = 0; i < iNbTentative; i++)
            {
                // Task.Run over an async delegate returns a task that carries the connect's own
                // fault.
                Task tConnexion = Task.Run(() => client.ConnectAsync(sIp, iPort));

                // A timeout ends everything at once with no retry; only attempts that fail quickly
                // are retried. Example: with 3 attempts, two refusals followed by a success
                // returns normally.
                if (Task.WaitAny(new Task[] { tConnexion }, ctx.TempsAttenteConnexion) < 0)
                {
                    throw new TaskCanceledException("Le serveur " + sIp + " ne répond pas à la demande de connexion.");
                }

                if (!tConnexion.IsFaulted)
                {
                    return;
                }

                // Keeps the innermost cause of the latest failure for the final message.
                exDerniere = tConnexion.Exception.GetBaseException();
            }

            // exDerniere is set here, because the loop ran at least once and each pass failed.
            throw new Exception("Impossible de joindre le serveur " + sIp + " sur le port " + iPort + " : " + exDerniere.Message, exDerniere);
        }

        /// <summary>
        /// Lit la réponse jusqu'à la fermeture de la connexion par le serveur
        /// </summary>
        private static string Reception(TcpSocketClient client, string sIp, ITimeOutContext ctx)
        {
            // The whole reply is collected before decoding, so a UTF-8 character split across two
            // 4096-byte reads still decodes correctly.
            byte[] tbBuffer = new byte[4096];
            int iAttente = ctx.SocketTimeOut1;
            int iLu;

            using (MemoryStream msReponse = new MemoryStream())
            {
                do
                {
                    Task<int> tLecture = Task.Run(() => client.ReadStream.ReadAsync(tbBuffer, 0, tbBuffer.Length));

                    // A stalled read throws even if part of the reply has arrived, and that
                    // partial data is lost.
                    if (Task.WaitAny(new Task[] { tLecture }, iAttente) < 0)
                    {
                        throw new TaskCanceledException("Le serveur " + sIp + " ne donne aucune réponse.");
                    }

                    // A 0-byte read means the server closed the connection, which ends the reply.
                    iLu = tLecture.GetAwaiter().GetResult();
                    msReponse.Write(tbBuffer, 0, iLu);

                    // Les lectures suivantes attendent la suite de la réponse
                    iAttente = ctx.SocketTimeOut2;
                }
                while (iLu > 0);

                return Encoding.UTF8.GetString(msReponse.ToArray());
            }
        }

        #endregion

        #region Construction des messages

        /// <summary>
        /// Construit un message &lt;racine action="..."&gt;&lt;nom&gt;valeur&lt;/nom&gt;...&lt;/racine&gt;
        /// </summary>
        /// <param name="sRacine">La balise racine</param>
        /// <param name="sAction">L'action, pas d'attribut action si vide</param>
        /// <param name="lsNomsValeurs">Les noms et valeurs des balises en alternance</param>
        public static string MessageXML(string sRacine, string sAction, List<string> lsNomsValeurs)
        {
            // A null or empty action leaves out the attribute.
            return ConstruireMessage(sRacine, sAction, lsNomsValeurs);
        }

        /// <summary>
        /// Construit un message &lt;racine [action="..."]&gt;&lt;nom&gt;valeur&lt;/nom&gt;...&lt;/racine&gt;
        /// </summary>
        /// <param name="bAvecAction">Vrai pour écrire l'attribut action</param>
        /// <param name="sRacine">La balise racine</param>
        /// <param name="sAction">L'action</param>
        /// <param name="tsNomsValeurs">Les noms et valeurs des balises en alternance</param>
        public static string MessageXML(bool bAvecAction, string sRacine, string sAction, params string[] tsNomsValeurs)
        {
            // When bAvecAction is false, the attribute is dropped even if sAction is set.
            return ConstruireMessage(sRacine, bAvecAction ? sAction : null, tsNomsValeurs);
        }

        /// <summary>
        /// Concatène des balises &lt;nom&gt;valeur&lt;/nom&gt; ; les valeurs sont écrites telles quelles
        /// et peuvent donc contenir d'autres balises
        /// </summary>
        /// <param name="tsBalisesValeurs">Les noms et valeurs des balises en alternance</param>
        public static string MessageXML(params string[] tsBalisesValeurs)
        {
            // Names and values are not escaped. With an odd count the last name gets an empty
            // element: ("a","1","b") gives "<a>1</a><b></b>".
            StringBuilder sbMessage = new StringBuilder();

            for (int i = 0; i < tsBalisesValeurs.Length; i += 2)
            {
                string sValeur = (i + 1 < tsBalisesValeurs.Length) ? tsBalisesValeurs[i + 1] : string.Empty;
                sbMessage.Append("<").Append(tsBalisesValeurs[i]).Append(">")
                         .Append(sValeur)
                         .Append("</").Append(tsBalisesValeurs[i]).Append(">");
            }

            return sbMessage.ToString();
        }

        /// <summary>
        /// The root and tag names are written as given; the action and values are escaped. Example:
        /// ("req", "get", ["code","A&amp;B"]) gives &lt;req
        /// action="get"&gt;&lt;code&gt;A&amp;amp;B&lt;/code&gt;&lt;/req&gt;. A null value gives an
        /// empty element.
        /// </summary>
        private static string ConstruireMessage(string sRacine, string sAction, IList<string> lsNomsValeurs)
        {
            StringBuilder sbMessage = new StringBuilder();

            sbMessage.Append("<").Append(sRacine);
            if (!string.IsNullOrEmpty(sAction))
            {
                sbMessage.Append(" action=\"").Append(SecurityElement.Escape(sAction)).Append("\"");
            }
            sbMessage.Append(">");

            if (lsNomsValeurs != null)
            {
                for (int i = 0; i < lsNomsValeurs.Count; i += 2)
                {
                    string sValeur = (i + 1 < lsNomsValeurs.Count) ? lsNomsValeurs[i + 1] : string.Empty;
                    sbMessage.Append("<").Append(lsNomsValeurs[i]).Append(">")
                             .Append(SecurityElement.Escape(sValeur ?? string.Empty))
                             .Append("</").Append(lsNomsValeurs[i]).Append(">");
                }
            }

            sbMessage.Append("</").Append(sRacine).Append(">");

            return sbMessage.ToString();
        }

        #endregion

        #region Lecture des réponses

        /// <summary>
        /// Donne le contenu du premier élément d'un nom donné
        /// </summary>
        /// <param name="sXml">Le texte XML</param>
        /// <param name="sBalise">Le nom de l'élément, ou sa balise ouvrante (ex : "&lt;Stk1&gt;")</param>
        /// <returns>Le contenu brut, null si l'élément est absent ou vide (&lt;x/&gt;)</returns>
        public static string RecuperationContenuXML(string sXml, string sBalise)
        {
            // Example: in "<r><Stk10>5</Stk10><Stk1>3</Stk1></r>", "<Stk1>" gives "3". Attributes
            // are allowed. The content is returned as found, with entities not decoded, and the
            // first closing tag with the same name ends it.
            string sContenu = null;

            if (sXml != null && !string.IsNullOrEmpty(sBalise))
            {
                // Lets a caller pass either "Stk1" or "<Stk1>".
                string sNom = sBalise.TrimStart('<').TrimEnd('>');
                string sOuvrante = "<" + sNom;
                string sFermante = "</" + sNom + ">";
                int iPos = sXml.IndexOf(sOuvrante, StringComparison.Ordinal);

                while (iPos >= 0 && sContenu == null)
                {
                    int iApres = iPos + sOuvrante.Length;

                    // The name must be followed by '>' or whitespace, so "<Stk1" does not match
                    // "<Stk10>".
                    if (iApres < sXml.Length && (sXml[iApres] == '>' || char.IsWhiteSpace(sXml[iApres])))
                    {
                        int iFinOuvrante = sXml.IndexOf('>', iApres);

                        // Seule une balise ouvrante non vide a un contenu
                        if (iFinOuvrante > 0 && sXml[iFinOuvrante - 1] != '/')
                        {
                            int iFermante = sXml.IndexOf(sFermante, iFinOuvrante + 1, StringComparison.Ordinal);

                            if (iFermante >= 0)
                            {
                                sContenu = sXml.Substring(iFinOuvrante + 1, iFermante - iFinOuvrante - 1);
                            }
                        }
                    }

                    if (sContenu == null)
                    {
                        // Searching resumes past this name, so a self-closing or unclosed
                        // occurrence does not stop the lookup.
                        iPos = sXml.IndexOf(sOuvrante, iApres, StringComparison.Ordinal);
                    }
                }
            }

            return sContenu;
        }

        /// <summary>
        /// Donne la première balise ouvrante dont le nom commence par un préfixe, telle qu'écrite
        /// (ex : "&lt;Stk1&gt;", "&lt;Stk1/&gt;", "&lt;mags/&gt;")
        /// </summary>
        /// <param name="sXml">Le texte XML</param>
        /// <param name="sPrefixe">Le début du nom de la balise</param>
        /// <returns>La balise, null si aucune</returns>
        public static string RecuperationBalises(string sXml, string sPrefixe)
        {
            string sBaliseTrouvee = null;

            if (sXml != null && !string.IsNullOrEmpty(sPrefixe))
            {
                // Plain prefix match: "Stk" also finds "<Stk12/>". The tag is returned with any
                // attributes and '/'.
                int iPos = sXml.IndexOf("<" + sPrefixe, StringComparison.Ordinal);

                if (iPos >= 0)
                {
                    int iFin = sXml.IndexOf('>', iPos);

                    if (iFin > iPos)
                    {
                        sBaliseTrouvee = sXml.Substring(iPos, iFin - iPos + 1);
                    }
                }
            }

            return sBaliseTrouvee;
        }

        /// <summary>
        /// Donne le texte entre un premier caractère et le caractère de fin qui le suit
        /// </summary>
        /// <returns>Le texte, null si l'un des caractères est absent</returns>
        public static string RecuperationEntre2Char(string sTexte, char cDebut, char cFin)
        {
            string sResultat = null;

            if (sTexte != null)
            {
                // Uses the first cDebut and the first cFin after it. Example: ("<Stk1>", '<', '>')
                // gives "Stk1", and ("'a'b'", '\'', '\'') gives "a".
                int iDebut = sTexte.IndexOf(cDebut);

                if (iDebut >= 0)
                {
                    int iFin = sTexte.IndexOf(cFin, iDebut + 1);

                    if (iFin > iDebut)
                    {
                        sResultat = sTexte.Substring(iDebut + 1, iFin - iDebut - 1);
                    }
                }
            }

            return sResultat;
        }

        /// <summary>
        /// Construit le message d'une erreur retournée par Ellevik (&lt;erreur&gt;&lt;numero/&gt;&lt;message/&gt;&lt;/erreur&gt;)
        /// </summary>
        /// <param name="sReponse">La réponse du serveur</param>
        /// <param name="sContexte">La fonction en cours, en tête du message</param>
        public static string MessageErreur(string sReponse, string sContexte)
        {
            // Every lookup accepts null, so a reply without an erreur element falls back to the
            // default message.
            string sErreur = RecuperationContenuXML(sReponse, "erreur");
            string sNumero = RecuperationContenuXML(sErreur, "numero");
            string sMessage = RecuperationContenuXML(sErreur, "message");

            if (string.IsNullOrEmpty(sMessage))
            {
                sMessage = "Erreur retournée par Ellevik";
            }
            else
            {
                // Only the server's own text is decoded; the number is appended as received.
                // Example: "Recherche" with numero 12 and message "Code inconnu" gives "Recherche
                // : Code inconnu (12)".
                foreach (KeyValuePair<string, char> kvCode in SetHtmlDictionnary())
                {
                    sMessage = sMessage.Replace(kvCode.Key, kvCode.Value.ToString());
                }
            }

            if (!string.IsNullOrEmpty(sNumero))
            {
                sMessage += " (" + sNumero + ")";
            }

            return sContexte + " : " + sMessage;
        }

        /// <summary>
        /// Donne les codes HTML que peuvent contenir les réponses d'Ellevik et leur caractère.
        /// Les codes &amp;lt; et &amp;gt; n'y sont pas : les remplacer casserait les balises.
        /// "&amp;amp;" est en dernier pour ne pas décoder deux fois.
        /// </summary>
        public static Dictionary<string, char> SetHtmlDictionnary()
        {
            // A new dictionary is built on each call, so a caller may change it. Keys are
            // case-sensitive, and &acute; and &#39; both become an apostrophe.
            return new Dictionary<string, char>()
            {
                { "&agrave;", 'à' },
                { "&acirc;", 'â' },
                { "&auml;", 'ä' },
                { "&ccedil;", 'ç' },
                { "&eacute;", 'é' },
                { "&egrave;", 'è' },
                { "&ecirc;", 'ê' },
                { "&euml;", 'ë' },
                { "&icirc;", 'î' },
                { "&iuml;", 'ï' },
                { "&ocirc;", 'ô' },
                { "&ouml;", 'ö' },
                { "&ugrave;", 'ù' },
                { "&ucirc;", 'û' },
                { "&uuml;", 'ü' },
                { "&Agrave;", 'À' },
                { "&Ccedil;", 'Ç' },
                { "&Eacute;", 'É' },
                { "&Egrave;", 'È' },
                { "&Ecirc;", 'Ê' },
                { "&deg;", '°' },
                { "&euro;", '€' },
                { "&nbsp;", ' ' },
                { "&quot;", '"' },
                { "&apos;", '\'' },
                { "&acute;", '\'' },
                { "&#39;", '\'' },
                { "&amp;", '&' }
            };
        }

        #endregion
    }
}
