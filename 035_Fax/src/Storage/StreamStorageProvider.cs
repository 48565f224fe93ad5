/*
 * Loads and saves objects with DataContractSerializer on a caller-supplied Stream, building the
 * serializer on each call from the requested type for loads and the instance's runtime type for
 * saves, and wrapping any failure in an Exception that keeps the cause as its inner exception.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Fax.Storage
{
    /// <summary>
    /// Provides load/save to a stream.
    /// </summary>
    public class StreamStorageProvider : StorageProvider
    {
        /// <summary>
        /// Must be assigned before a load or save; this class never opens, rewinds or closes it.
        /// </summary>
        private Stream stream;

        public Stream Stream {
            get { return stream; }
            set { stream = value; }
        }

        protected override object OnLoad(Type type)
        {
            try
            {
                DataContractSerializer formatter = new DataContractSerializer(type);
                return formatter.ReadObject(stream);
            }
            catch (Exception exception)
            {
                throw new Exception("Stream load operation failed.", exception);
            }
        }

        protected override void OnSave(object instance)
        {
            try
            {
                // Serializes by runtime type, so a load must request that same type.
                DataContractSerializer converter = new DataContractSerializer(instance.GetType());
                converter.WriteObject(stream, instance);
            }
            catch (Exception exception)
            {
                throw new Exception("Stream save operation failed.", exception);
            }
        }
    }
}
