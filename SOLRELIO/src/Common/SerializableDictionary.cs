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
          : Dictionary<TKey, TValue> 
  {
      public SerializableDictionary () { }

      public SerializableDictionary (IDictionary<TKey, TValue> dictionary) : base (dictionary)
      { }
  }

}
