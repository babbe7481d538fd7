namespace ZenraDor.Platform.Common.MessageFactory
{
    /// <summary>
    /// Fabrique des messages échangés avec Ellevik : TPost le message envoyé, TGet la réponse
    /// </summary>
    public interface IMessageFactory<TPost, TGet>
    {
    }
}
