/*
 * Wraps another XmlWriter and passes each call it overrides to that writer unchanged, with one
 * exception: ending an element always writes a full closing tag. An empty element therefore comes
 * out as <a></a>, never <a/>. Callers build the inner writer, wrap it here, and write through the
 * wrapper; all output and state live in the inner writer.
 */
using System.Xml;

namespace ZenraDor.Classes
{
    /// <summary>
    /// Ecrivain XML qui ferme toujours les éléments par une balise de fin complète
    /// (&lt;a&gt;&lt;/a&gt;, jamais &lt;a/&gt;), comme Ellevik les attend
    /// </summary>
    public class XmlWriterEE : XmlWriter
    {
        /// <summary>
        /// The writer that produces the output. The wrapper keeps no state of its own, so state,
        /// prefix lookups and flushing all come from this writer.
        /// </summary>
        private readonly XmlWriter xwInner;

        public XmlWriterEE(XmlWriter xwInner)
        {
            this.xwInner = xwInner;
        }

        #region Element end

        /// <summary>
        /// For an element with no content, the inner writer's own WriteEndElement would emit the
        /// short form. Sending it to WriteFullEndElement means WriteStartElement("a") followed by
        /// WriteEndElement gives &lt;a&gt;&lt;/a&gt;.
        /// </summary>
        public override void WriteEndElement()
        {
            xwInner.WriteFullEndElement();
        }

        public override void WriteFullEndElement()
        {
            xwInner.WriteFullEndElement();
        }

        #endregion

        #region Delegated members

        /// <summary>
        /// Read from the inner writer, so a caller checking the state sees where the real output
        /// stands.
        /// </summary>
        public override WriteState WriteState
        {
            get { return xwInner.WriteState; }
        }

        public override void Flush()
        {
            xwInner.Flush();
        }

        public override string LookupPrefix(string ns)
        {
            return xwInner.LookupPrefix(ns);
        }

        public override void WriteBase64(byte[] buffer, int index, int count)
        {
            xwInner.WriteBase64(buffer, index, count);
        }

        public override void WriteCData(string text)
        {
            xwInner.WriteCData(text);
        }

        public override void WriteCharEntity(char ch)
        {
            xwInner.WriteCharEntity(ch);
        }

        public override void WriteChars(char[] buffer, int index, int count)
        {
            xwInner.WriteChars(buffer, index, count);
        }

        public override void WriteComment(string text)
        {
            xwInner.WriteComment(text);
        }

        public override void WriteDocType(string name, string pubid, string sysid, string subset)
        {
            xwInner.WriteDocType(name, pubid, sysid, subset);
        }

        public override void WriteEndAttribute()
        {
            xwInner.WriteEndAttribute();
        }

        public override void WriteEndDocument()
        {
            xwInner.WriteEndDocument();
        }

        public override void WriteEntityRef(string name)
        {
            xwInner.WriteEntityRef(name);
        }

        public override void WriteProcessingInstruction(string name, string text)
        {
            xwInner.WriteProcessingInstruction(name, text);
        }

        public override void WriteRaw(char[] buffer, int index, int count)
        {
            xwInner.WriteRaw(buffer, index, count);
        }

        public override void WriteRaw(string data)
        {
            // Raw text goes through unescaped, so the caller must supply well-formed markup.
            xwInner.WriteRaw(data);
        }

        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            xwInner.WriteStartAttribute(prefix, localName, ns);
        }

        public override void WriteStartDocument()
        {
            xwInner.WriteStartDocument();
        }

        public override void WriteStartDocument(bool standalone)
        {
            xwInner.WriteStartDocument(standalone);
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            // Start tags are forwarded unchanged; only the closing of elements differs from the
            // inner writer.
            xwInner.WriteStartElement(prefix, localName, ns);
        }

        public override void WriteString(string text)
        {
            xwInner.WriteString(text);
        }

        public override void WriteSurrogateCharEntity(char lowChar, char highChar)
        {
            // The low surrogate comes first, matching the XmlWriter signature being overridden.
            xwInner.WriteSurrogateCharEntity(lowChar, highChar);
        }

        public override void WriteWhitespace(string ws)
        {
            xwInner.WriteWhitespace(ws);
        }

        #endregion
    }
}
