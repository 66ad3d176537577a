/*
 * A Dictionary that implements IXmlSerializable so that XmlSerializer can store it. Each pair is
 * written as item, key and value elements, and the key and value contents come from separate
 * XmlSerializer instances for TKey and TValue. ReadXml expects exactly this layout and adds the
 * pairs back. For example, the int key 1 is written inside the key element as <int>1</int>.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace obmeno.Utilities
{
    /// <summary>
    /// Dictionary, das der XmlSerializer schreiben und lesen kann
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            // An empty wrapper element such as <DgmEntries /> has no end tag, so the check must be
            // made before Read moves past it; reading on would consume the following siblings.
            bool bEmpty = reader.IsEmptyElement;
            reader.Read();
            if (bEmpty) return;

            // MoveToContent skips whitespace between items, and the loop stops at the wrapper's
            // end tag.
            while (reader.MoveToContent() != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Pairs are added to whatever the dictionary already holds, and a repeated key
                // makes Add throw.
                Add(key, value);
            }
            // Consumes the wrapper's end tag so the outer serializer continues at the next
            // sibling.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items; the enclosing element is written by the XmlSerializer that
        /// serializes the owning property. Items appear in the dictionary's enumeration order.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> item in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, item.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, item.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
