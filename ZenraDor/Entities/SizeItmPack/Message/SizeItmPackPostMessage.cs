/*
 * Request message that shares the XML type name SizeItmPack with the get message and carries one
 * item code, written as the Code element. Unlike the entities, its setter stores the value without
 * raising any change notification.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common.Message;

namespace ZenraDor.Entities.SizeItmPack.Message
{
	[XmlType("SizeItmPack")]
    public class SizeItmPackPostMessage : BasicPostMessageXmlSerializer
    {
        #region Variable
        string codeItm;
        #endregion

		#region Property
		[XmlElement(ElementName = "Code")]
		[DataMember(Name = "codeItm")]
		public string CodeItm
		{
			get { return this.codeItm; }
			set
			{
				this.codeItm = value;
			}
		}
		#endregion
    }
}
