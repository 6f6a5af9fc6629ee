using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRELIO.Util
{
    /// <summary>
    /// Renders a object of specified type serialized or deserialized into xml data.
    /// </summary>
    /// <typeparam name="T">Type of the object to be serialized</typeparam>
    public class Serializer<T> where T : class
    {
        /// <summary>
        /// Serializes the object into xml data.
        /// </summary>
        /// <param name="objectToSerialize">The object to be serialized.</param>
        /// <returns>Serialized data in string format</returns>
        public static string Serialize(T objectToSerialize)
        {
            string serializedData = string.Empty;

            try
            {
                if (objectToSerialize == null) return serializedData;

                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();

                // use unicodes encoding
                xmlWriterSettings.Encoding = new UnicodeEncoding(false, /*byteOrderMark*/false);
                xmlWriterSettings.Indent = false;
                xmlWriterSettings.CheckCharacters = false;
                xmlWriterSettings.OmitXmlDeclaration = false;

                // Use the XmlWriter to define encoding and formatting
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                    {
                        // Create a serializer of the specific type requested.
                        XmlSerializer xmlSerializer = new XmlSerializer(objectToSerialize.GetType());

                        xmlSerializer.Serialize(xmlWriter, objectToSerialize);

                        // Write out the serialized object to a string return.
                        serializedData = stringWriter.ToString();

                        xmlWriter.Close();
                    }
                    stringWriter.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return serializedData;
        }

        /// <summary>
        /// Deserializes the serialized xml data into object of type specified.
        /// </summary>
        /// <param name="serializedData">The xml data in string format.</param>
        /// <returns>Deserialized object of type T. Null otherwise.</returns>
        public static T Deserialize(string serializedData)
        {
            T objectToDeserialize = null;

            if (string.IsNullOrEmpty(serializedData)) return objectToDeserialize;

            try
            {
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                xmlReaderSettings.CheckCharacters = false;

                // Use the XmlReader to define encoding and formatting.
                using (XmlReader xmlReader = XmlReader.Create(new StringReader(serializedData), xmlReaderSettings))
                {
                    // Create a serializer of the specific type requested.
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    object obj = xmlSerializer.Deserialize(xmlReader);

                    if (obj != null)
                    {
                        objectToDeserialize = obj as T;
                    }
                    xmlReader.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return objectToDeserialize;
        }
    }
}
