using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Fax.Storage
{
	/// <summary>
	/// Provides the APIs that allow objects to be loaded from,
	/// and saved to a Stream.
	/// </summary>
	public class StreamStorageProvider : StorageProvider
	{
      /// <summary>
		/// Instance of Stream
		/// </summary>
	   private Stream stream;

	   /// <summary>
		/// Gets or sets a reference to the Stream to be used.
		/// </summary>
		public Stream Stream
		{
			get { return stream; }
			set { stream = value; }
		}

	   #region Storage Provider Implementation
		/// <summary>
		/// Performs the actual load of an object from the Stream.
		/// </summary>
		/// <returns>An object to load.</returns>
		protected override object OnLoad(Type type)
		{
			try
			{
				var formatter = new BinaryFormatter();
				// Reads from the stream's current position. The stream is neither rewound nor
				// closed.
				return formatter.Deserialize(stream);
			}
         catch ( Exception ex)
			{
				// Every failure, including a null Stream, surfaces as a plain Exception. The cause
				// is kept in InnerException.
				throw new Exception("Stream load operation failed.",ex);
			}
		}

		/// <summary>
		/// Performs the actual save of the object to the Stream.
		/// </summary>
		protected override void OnSave(Object instance)
		{
			try
			{
				var formatter = new BinaryFormatter();
				// Writes at the stream's current position and leaves the stream open.
				formatter.Serialize(stream, instance);
			}
         catch ( Exception ex)
			{
				throw new Exception("Stream save operation failed.",ex);
			}
		}
		#endregion
	}
}
