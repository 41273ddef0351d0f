/*
 * Makes a generic dictionary serializable through XmlSerializer: WriteXml emits one item element
 * per entry holding key and value elements, each serialized with an XmlSerializer for its type,
 * and ReadXml walks the same layout back and adds each pair. The two methods must agree on element
 * names and nesting.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace SolteRex
{
  // --------------------------------------------------------------
  // Обертка для Dictionary, для работы с Xml сериализацией
  // --------------------------------------------------------------
  [XmlRoot("Dictionary")]
  public class DictionaryXml<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
  {
    // --------------------------------------------------------------
    // Получить схему для сериализации
    // --------------------------------------------------------------
    public XmlSchema GetSchema() { return null; }

    // --------------------------------------------------------------
    // Чтение из Xml
    // --------------------------------------------------------------
    public void ReadXml(XmlReader reader)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
      // если пусто
      bool is_empty = reader.IsEmptyElement;

      // The wrapper element is consumed before the empty check, so for an empty element such as
      // <Dictionary/> the reader ends up past it and nothing is added.
      reader.Read();
      if (is_empty) return;

      // пробуем получить ключи
      while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
      {
        // Each pass expects item, key and value in that order; Add throws on a duplicate key, so a
        // document that repeats a key fails part way through reading.
        reader.ReadStartElement("item");
        reader.ReadStartElement("key");
        
        TKey key = (TKey)keySerializer.Deserialize(reader);
        reader.ReadEndElement();
        
        reader.ReadStartElement("value");
        TValue value = (TValue)valueSerializer.Deserialize(reader);
        
        reader.ReadEndElement();
        
        Add(key, value);
        reader.ReadEndElement();
        // MoveToContent skips whitespace, so the loop test sees the next item or the closing
        // wrapper tag.
        reader.MoveToContent();
      }
      
      reader.ReadEndElement();
    }

    // --------------------------------------------------------------
    // Запись в Xml
    // --------------------------------------------------------------
    public void WriteXml(XmlWriter writer)
    {
      XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

      foreach (TKey key in this.Keys)
      {
        writer.WriteStartElement("item");
        
        writer.WriteStartElement("key");
        keySerializer.Serialize(writer, key);
        writer.WriteEndElement();
        
        writer.WriteStartElement("value");
        TValue value = this[key];
        valueSerializer.Serialize(writer, value);
        writer.WriteEndElement();
        
        writer.WriteEndElement();
      }
    }
  }
}
