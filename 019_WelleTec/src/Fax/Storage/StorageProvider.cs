using System;

namespace Fax.Storage
{
	/// <summary>
	/// Provides helper/utility methods on top of <see cref="IStorageProvider"/>.
	/// </summary>
	public abstract class StorageProvider : IStorageProvider
	{
		#region IStorageProvider Members
		/// <summary>
		/// Gets a value indicating whether this instance can load.
		/// </summary>
		/// <value><c>true</c> if this instance can load; otherwise, <c>false</c>.</value>
		public virtual bool CanLoad
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Loads the data from storage.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="type"/> is null.</exception>
		public object Load(Type type)
		{
			try
			{
				// Every operation wraps any failure, including the IStorageAware callback, in a
				// generic exception with the original as inner exception.
				var result = OnLoad(type);

				// note: implementing a interface, rather than calling Activator.CreateInstance + add-on extendibility, is better for DI-based scenarios, since it is bounded to this, which is unknown in cases like this.
				if (result is IStorageAware)
				{
					((IStorageAware)result).Loaded();
				}

				return result;
			}
			catch (Exception ex)
			{
				throw new Exception("Load operation failed.", ex);
			}
		}

		/// <summary>
		/// Loads this instance.
		/// </summary>
		/// <typeparam name="T">The type.</typeparam>
		public T Load<T>()
		{
			return (T)this.Load(typeof(T));
		}

		/// <summary>
		/// Saves the specified instance.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		public void Save(object instance)
		{
			try
			{
				this.OnSave(instance);

				// note: implementing a interface, rather than calling Activator.CreateInstance + add-on extendibility, is better for DI-based scenarios, since it is bounded to this, which is unknown in cases like this.
				if (instance is IStorageAware)
				{
					((IStorageAware)instance).Saved();
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Save operation failed.", ex);
			}
		}

		/// <summary>
		/// Creates the specified type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <remarks>Unlike <see cref="Load(Type)"/>, this method doesn't check storage for a previously persisted instance.</remarks>
		/// <exception cref="System.ArgumentNullException"><paramref name="type"/> is null.</exception>
		public object Create(Type type)
		{
			try
			{
				var result = this.OnCreate(type);

				// note: implementing a interface, rather than calling Activator.CreateInstance + add-on extendibility, is better for DI-based scenarios, since it is bounded to this, which is unknown in cases a dynamically called Activator wouldn't support.
				if (result is IStorageAware)
				{
					((IStorageAware)result).Created();
				}

				return result;
			}
			catch (Exception ex)
			{
				throw new Exception("Create operation failed.", ex);
			}
		}

		/// <summary>
		/// Creates this instance.
		/// </summary>
		/// <typeparam name="T">The instance type.</typeparam>
		/// <remarks>Unlike <see cref="Load{T}"/>, this method doesn't check storage for a previously persisted instance.</remarks>
		public T Create<T>()
		{
			return (T)this.Create(typeof(T));
		}

		/// <summary>
		/// Gets a instance, either from storage or create a new instance of it, based on <see cref="CanLoad"/>.
		/// </summary>
		/// <remarks>Generally, if you encounter this kind of 'absent check + factory method' combo, it's because you should be using a factory. This isn't it. :)</remarks>
		public T Get<T>()
		{
			// Load is used only when CanLoad reports stored data; otherwise a fresh instance comes
			// from Create with no storage access.
			if (CanLoad)
			{
				return this.Load<T>();
			}

			return this.Create<T>();
		}

		/// <summary>
		/// Deletes an instance from persistent storage.
		/// </summary>
		/// <param name="instance">The instance.</param>
		public void Delete(object instance)
		{
			try
			{
				this.OnDelete(instance);

				// note: implementing a interface, rather than calling Activator.CreateInstance + add-on extendibility, is better for DI-based scenarios, since it is bounded to this, which is unknown in cases like this.
				if (instance is IStorageAware)
				{
					((IStorageAware)instance).Deleted();
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Delete operation failed.", ex);
			}
		}

		/// <summary>
		/// Determines whether the specified instance exists according to the persistent storage.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns>
		/// 	<c>true</c> if the specified instance exists in the persistent storage, <c>false</c> otherwise.
		/// </returns>
		public bool Exists(object instance)
		{
			try
			{
				return this.OnExists(instance);
			}
			catch (Exception ex)
			{
				throw new Exception("Exists operation failed.", ex);
			}
		}

		#endregion

		#region Event Enabled Implementations
		/// <summary>
		/// Called when a <see cref="Create(Type)"/> is executed.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="type"/> is null.</exception>
		protected virtual object OnCreate(Type type)
		{
			// The default needs a public parameterless constructor; otherwise Activator throws and
			// Create wraps the failure.
			return Activator.CreateInstance(type);
		}

		/// <summary>
		/// Called when a <see cref="Delete(object)"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		protected virtual void OnDelete(object instance)
		{
			// left intentionally blank
		}

		/// <summary>
		/// Called when a <see cref="Exists(object)"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns><c>true</c> if the given instance exists; otherwise, <c>false</c>.</returns>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		protected virtual bool OnExists(object instance)
		{
			// The base provider has no persistent store, so nothing is ever reported as existing.
			return false;
		}

		/// <summary>
		/// Called when a <see cref="Load(Type)"/> is executed.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="type"/> is null.</exception>
		protected abstract object OnLoad(Type type);

		/// <summary>
		/// Called when a <see cref="Save"/> is executed.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="instance"/> is null.</exception>
		protected abstract void OnSave(object instance);
		#endregion
	}
}
