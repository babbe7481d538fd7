/*
 * Handles association with a poste. TryAssoOrGtLst sends a TryAsso action without a code, and
 * SetAssoPocketToPoste sends an Asso action carrying the given code. Both go through
 * BuildMessageParameter and the inherited SendMessage.
 */
using System;

using ZenraDor.Entities.Poste.Message;


namespace ZenraDor.Platform.Common.MessageFactory
{
    public class PosteMessageFactory : MessageFactory<PostePostMessage, PosteGetMessage>
    {
        public PosteGetMessage TryAssoOrGtLst()
        {
            PostePostMessage _PostMessageObject = null;
            PosteGetMessage _GetMessageObject = null;

            // Passing null leaves code unset, so the request carries only the TryAsso action.
            _PostMessageObject = BuildMessageParameter("TryAsso", null);

            if (_PostMessageObject != null)
            {
                _GetMessageObject = base.SendMessage(_PostMessageObject);
            }

            return _GetMessageObject;
        }

        public PosteGetMessage SetAssoPocketToPoste(string sCode)
        {
            PostePostMessage _PostMessageObject = null;
            PosteGetMessage _GetMessageObject = null;

            _PostMessageObject = BuildMessageParameter("Asso", sCode);

            if (_PostMessageObject != null)
            {
                _GetMessageObject = base.SendMessage(_PostMessageObject);
            }

            return _GetMessageObject;
        }

        private PostePostMessage BuildMessageParameter(string msgAction, string sCode)
        {
            PostePostMessage postMessageObj = new PostePostMessage()
            {
                ActionName = msgAction
            };

            // A null or empty code is not assigned, so the code field keeps the default that
            // PostePostMessage gives it.
            if (!String.IsNullOrEmpty(sCode))
            {
                postMessageObj.code = sCode;
            }

            return postMessageObj;
        }

    }
}
