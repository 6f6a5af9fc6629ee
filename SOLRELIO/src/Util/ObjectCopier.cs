using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SOLRELIO.Util
{
    /// <summary>
    /// Extends deep copy options in .Net.
    /// </summary>
    public static class ObjectCopier
    {
        /// <summary>
        /// Perfroms a deep Copy of the object.
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <param name="source">Source object to be copied</param>
        /// <returns>Copied clone</returns>
        public static T Clone<T>(T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }
            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.Serialize(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
