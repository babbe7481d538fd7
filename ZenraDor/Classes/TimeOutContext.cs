namespace ZenraDor.Classes
{
    /// <summary>
    /// Temps d'attente et tentatives d'un échange TCP avec Ellevik (temps en millisecondes)
    /// </summary>
    public interface ITimeOutContext
    {
        /// <summary>
        /// Nombre de tentatives de connexion
        /// </summary>
        int SocketNbTentative { get; set; }

        /// <summary>
        /// Attente du début de la réponse
        /// </summary>
        int SocketTimeOut1 { get; set; }

        /// <summary>
        /// Attente de la suite de la réponse
        /// </summary>
        int SocketTimeOut2 { get; set; }

        /// <summary>
        /// Attente de l'établissement de la connexion
        /// </summary>
        int TempsAttenteConnexion { get; set; }
    }

    /// <summary>
    /// Temps d'attente et tentatives d'un échange TCP avec Ellevik (temps en millisecondes)
    /// </summary>
    public class TimeOutContext : ITimeOutContext
    {
        /// <summary>
        /// Zero or less still gives one attempt in cUtilitaireEllevik.
        /// </summary>
        public int SocketNbTentative { get; set; }

        /// <summary>
        /// Used for the first read only; every later read waits SocketTimeOut2.
        /// </summary>
        public int SocketTimeOut1 { get; set; }

        public int SocketTimeOut2 { get; set; }

        /// <summary>
        /// Passed to Task.WaitAny as milliseconds, so -1 waits without limit.
        /// </summary>
        public int TempsAttenteConnexion { get; set; }
    }
}
