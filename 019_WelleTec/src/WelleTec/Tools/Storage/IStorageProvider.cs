/*
 * Declares a storage contract: load or create instances by Type or by generic parameter, and save
 * or delete given instances.
 */
using System;

namespace WelleTec.Tools.Storage
{
	public interface IStorageProvider
	{
		bool CanLoad { get; }

		#region Load

		object Load(Type type);
		T Load<T>();
		#endregion

		void Save(object instance);

		#region Create

		object Create(Type type);
		T Create<T>();
		#endregion

		void Delete(object instance);
	}
}
