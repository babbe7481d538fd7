/*
 * Builds customer messages from a CustomerEntity and sends them through the inherited SendMessage.
 * BuildMessageParameter supplies the name and value pairs for the customer fields.
 * DownloadCustomerData reuses those pairs under root ImportWebBooking and appends the booking
 * pairs. SaveCustomerData sends them under the default root GesClt, and when the response reports
 * an error it clears SendProcessOk and sets ErrorMessage with the returned error code.
 */
using System;
using System.Collections.Generic;

using ZenraDor.Classes;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.CustomerDetails;

namespace ZenraDor.Platform.Common.MessageFactory
{
    public class CustomerMessageFactory : MessageFactory<BasicPostMessage, CustomerMsgResponse>
    {
        public CustomerMessageFactory()
        { }

        public CustomerMsgResponse DownloadCustomerData(string bookingCode, string bookingCentralCode, CustomerEntity customerData, string sIdMagRef, string sCodeMag = null)
        {
            BasicPostMessage _PostMessageObject = BuildMessageParameter(customerData, "ImportWebBooking");

            // Overrides the creer or modif choice made from the customer code, so this request
            // always goes out as modif, even for a customer without a code.
            _PostMessageObject.ActionName = "modif";

            _PostMessageObject.Parameters.Add("bookingCode");
            _PostMessageObject.Parameters.Add(bookingCode);

            _PostMessageObject.Parameters.Add("bookingCentralCode");
            _PostMessageObject.Parameters.Add(bookingCentralCode);

            // The idMagRef and CodeMagResa pairs are appended only for non-empty values, so a null
            // or empty value leaves its pair out of the message entirely.
            if (!string.IsNullOrEmpty(sIdMagRef))
            {
                _PostMessageObject.Parameters.Add("idMagRef");
                _PostMessageObject.Parameters.Add(sIdMagRef);
            }

            if (!String.IsNullOrEmpty(sCodeMag))
            {
                _PostMessageObject.Parameters.Add("CodeMagResa");
                _PostMessageObject.Parameters.Add(sCodeMag);
            }

            return base.SendMessage(_PostMessageObject);
        }

        public CustomerMsgResponse SaveCustomerData(CustomerEntity customerData)
        {
            BasicPostMessage _PostMessageObject = BuildMessageParameter(customerData);

            CustomerMsgResponse _response = base.SendMessage(_PostMessageObject);

            // A null response skips the error check and is returned as is; only a response flagged
            // HasError changes SendProcessOk and ErrorMessage here.
            if (_response != null)
            {
                if (_response.HasError)
                {
                    this.SendProcessOk = false;
                    this.ErrorMessage = "Erreur durant la sauvegarde des informations du client [error code " + _response.ReturnedError.Code + "]";
                }
            }

            return _response;
        }

        private BasicPostMessage BuildMessageParameter(CustomerEntity customerData,
                                                       string msgFlag = "GesClt")
        {
            // An empty or null customer Code selects creer and any other code selects modif; in
            // the modif case the code is also appended as a code pair below. A null Country sends
            // an empty pays value, and telFix is always sent empty.
            BasicPostMessage _PostMessageObject = new BasicPostMessage()
            {
                Root = msgFlag,

                ActionName = string.IsNullOrEmpty(customerData.Code) ? "creer" : "modif",
                Parameters = new List<string>()
                {
                "nom", customerData.Lastname,
                "prenom", customerData.Firstname,
                "adresse", customerData.Address,
                "cp", customerData.ZipCode,
                "ville", customerData.City,
                "pays", customerData.Country != null ? customerData.Country.Code : string.Empty,
                "telFix", string.Empty,
                "telMob", customerData.PhoneNumber,
                "email", customerData.Email
                }
            };

            if (!string.IsNullOrEmpty(customerData.Code))
            {
                _PostMessageObject.Parameters.Add("code");
                _PostMessageObject.Parameters.Add(customerData.Code);
            }

            return _PostMessageObject;
        }

    }
}
