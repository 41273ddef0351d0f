/*
 * Stores pairs in a Dictionary and converts them to and from XML through IXmlSerializable, so an
 * XmlSerializer can handle the whole collection. Each pair is written as an item element holding a
 * key element and a value element, whose contents come from separate XmlSerializer instances for
 * the key and value types, and ReadXml expects exactly that layout back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SolteRex
{
    /// <summary>
    /// Словарь с возможностью сериализации
    /// </summary>
    /// <typeparam name="TKey">Тип ключа</typeparam>
    /// <typeparam name="TValue">Тип данных</typeparam>
    [XmlRoot("Dictionary")]
    public class DictionaryXml<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Чтение из файла
        /// </summary>
        /// <param name="reader">Поток чтения</param>
        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof (TKey));
            var valueSerializer = new XmlSerializer(typeof (TValue));

            // Checked before Read because a self-closing root element has no end tag, and
            // returning early keeps the final ReadEndElement from running on it.
            var wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Loops until the root's closing tag; MoveToContent at the end of each pass skips
            // whitespace so this check sees either the next item or that tag.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                var key = (TKey) keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                var value = (TValue) valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Dictionary.Add throws on a key that is already present, so a duplicate key in
                // the XML stops the read.
                Add(key, value);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();

        }

        /// <summary>
        /// Запись в файл
        /// </summary>
        /// <param name="writer">Поток записи</param>
        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof (TKey));
            var valueSerializer = new XmlSerializer(typeof (TValue));

            // Only item elements are written here, because the caller writes the surrounding root
            // element, as XmlSerializer does for IXmlSerializable.
            foreach (var key in Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                var value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
