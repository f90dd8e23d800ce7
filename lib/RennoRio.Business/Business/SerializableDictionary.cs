/*
 * Lets XmlSerializer write and read a dictionary as a flat run of item elements, with each key and
 * value held as attribute text. WriteXml turns each pair into strings with Convert.ToString, and
 * ReadXml turns the attributes back with Convert.ChangeType, so both type arguments must convert
 * to and from a string.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RennoRio.Business
{
    /// <summary>
    /// A dictionary that XmlSerializer can write: one &lt;item key=".." value=".."/&gt; per entry.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // This is read before ReadStartElement because an empty element such as <Words/> has
            // no end element, and ReadEndElement would then consume the parent's.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
            {
                return;
            }
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "item")
                {
                    TKey key = (TKey)Convert.ChangeType(reader.GetAttribute("key"), typeof(TKey));
                    TValue value = (TValue)Convert.ChangeType(reader.GetAttribute("value"), typeof(TValue));
                    // A repeated key overwrites the earlier entry, so the last item wins.
                    this[key] = value;
                }
                // Whitespace and any element not named item are skipped one node at a time.
                reader.Read();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteAttributeString("key", Convert.ToString(pair.Key));
                writer.WriteAttributeString("value", Convert.ToString(pair.Value));
                writer.WriteEndElement();
            }
        }
    }
}
