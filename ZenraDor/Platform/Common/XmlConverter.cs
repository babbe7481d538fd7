using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using ZenraDor.Classes;
using ZenraDor.Entities.Common;

namespace ZenraDor.Platform.Common
{
    /// <summary> 
    /// Class that serializes and deserializes XML documents to and from object instances. 
    /// </summary>
    public static class XmlConverter
    {
        /// <summary>
        /// Deserializes the specified XML string.
        /// </summary>
        /// <typeparam name="T">
        /// The System.Type of object that is produced by deserializing the XML document.
        /// </typeparam>
        /// <param name="xmlString">The XML document to deserialize.</param>
        /// <returns>The T object being deserialized.</returns>
        public static T Deserialize<T>(string xmlString)
        {
            // For a null or empty input this returns default(T), which is null for reference
            // types. The serializer is not built in that case.
            T messageEntity;

            if (string.IsNullOrEmpty(xmlString))
            {
                messageEntity = default;
                return messageEntity;
            }

            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (StringReader stringReader = new StringReader(xmlString))
            {
                messageEntity = (T)ser.Deserialize(stringReader);
            }
            return messageEntity;
        }

        /// <summary> 
        /// Serializes an object of type T into an XML string.
        /// </summary>
        /// <param name="targetObject">The object to be serialized.</param>
        /// <remarks>
        ///		<para>
        ///		The serializer that is used by this method cannot serialize instances of the following items.
        ///		- Classes that implement IDictionary.
        ///		- Overloaded methods.
        ///		</para>
        ///		<para>
        ///		Only public properties and fields are serialized.
        ///		</para>
        ///	</remarks>
        public static string Serialize<T>(T targetObject)
        {
            string XmlizedString = string.Empty;
            XmlWriterSettings settings = new XmlWriterSettings();

            StringWriter writer = new StringWriter();
            // BasicPostMessage does not go through XmlSerializer. It uses the non-generic overload
            // below, which builds the XML by hand. This is not a recursive call.
            if (typeof(T) == typeof(BasicPostMessage))
            {
                XmlizedString = Serialize(targetObject as BasicPostMessage);
            }
            else
            {
                // retourne un encodage sur 2 octet.
                using (XmlWriter xtw = XmlWriter.Create(writer, settings))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    ser.Serialize(new XmlWriterEE(xtw), targetObject);
                    // The writer buffers its output, so it must be flushed before the StringWriter
                    // is read. The read happens inside the using block, before disposal.
                    xtw.Flush();
                    XmlizedString = writer.ToString();
                }
            }

            return XmlizedString;
        }

        public static string Serialize(BasicPostMessage messageEntity)
        {
            return cUtilitaireEllevik.MessageXML(messageEntity.Root, messageEntity.ActionName, messageEntity.Parameters);
        }
    }
}
