/*
 * Makes a Dictionary serializable with XmlSerializer by writing and reading each entry as an item
 * element holding the key and then the value, each handled by an XmlSerializer for its own type.
 * WriteXml emits only the items, while ReadXml also consumes the enclosing element around them, so
 * the two work as a pair.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace SOLRELIO.Common{
    /// <summary>
    /// A Custom Dictionary Wrapper so that it can be serialized 
    /// </summary>
    /// <typeparam name="TKey">Key</typeparam>
    /// <typeparam name="TValue">Value</typeparam>
    [XmlRoot ("dictionary")]
    public class SerializableDictionary<TKey, TValue>
          : Dictionary<TKey, TValue>, IXmlSerializable
  {
      public SerializableDictionary () { }

      public SerializableDictionary (IDictionary<TKey, TValue> dictionary) : base (dictionary)
      { }

      /// <summary>
      /// No schema is supplied; returning null is the usual IXmlSerializable answer.
      /// </summary>
      public XmlSchema GetSchema ()
      {
          return null;
      }

      /// <summary>
      /// Reads the pairs written by WriteXml, each an item element holding the key and the value
      /// </summary>
      public void ReadXml (XmlReader reader)
      {
          XmlSerializer keySerializer = new XmlSerializer (typeof (TKey));
          XmlSerializer valueSerializer = new XmlSerializer (typeof (TValue));
          // Emptiness is read before ReadStartElement because an empty element has no end tag for
          // the final ReadEndElement to consume.
          bool isEmpty = reader.IsEmptyElement;
          reader.ReadStartElement ();
          if (isEmpty)
              return;
          while (reader.MoveToContent () == XmlNodeType.Element)
          {
              reader.ReadStartElement ("item");
              TKey key = (TKey) keySerializer.Deserialize (reader);
              // Because this uses indexer assignment, a repeated key keeps the value read last
              // instead of throwing.
              this[key] = (TValue) valueSerializer.Deserialize (reader);
              reader.ReadEndElement ();
          }
          reader.ReadEndElement ();
      }

      public void WriteXml (XmlWriter writer)
      {
          XmlSerializer keySerializer = new XmlSerializer (typeof (TKey));
          XmlSerializer valueSerializer = new XmlSerializer (typeof (TValue));
          foreach (KeyValuePair<TKey, TValue> pair in this)
          {
              writer.WriteStartElement ("item");
              keySerializer.Serialize (writer, pair.Key);
              valueSerializer.Serialize (writer, pair.Value);
              writer.WriteEndElement ();
          }
      }
  }

}
