/*
 * Response type with no members of its own; its XML content is whatever BasicGetMessage defines,
 * under the RentSheet type name.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.RentSheet.Message
{
    [XmlType("RentSheet")]
    public class RentSheetGetMessage : BasicGetMessage
    {
        #region Attributes
        #endregion

        #region Acessors and Mutators
        #endregion
    }
}
