using System;

namespace Fax.Configuration
{
	/// <summary>
	/// Provides base infrastructure for any type (e.g. class or struct) to be
	/// exposed as a service provider (which is lazy-instantiated).
	/// The generic must be a class.
	/// </summary>
	/// <typeparam name="T">The singleton component being instantiated (or extended upon).</typeparam>
	public abstract class ConfigurationInfoProvider<T> : IConfigurationInfoProvider<T>
		 where T : class
	{
		/// <summary>
		/// Updates the singleton instance definition (optionally loading data from disk or remote server).
		/// </summary>
		protected abstract T CreateInstance();

		/// <summary>
		/// The cache is not synchronized, so two threads reading at once may both call
		/// CreateInstance.
		/// </summary>
		private T cachedInfo;

		private Exception cachedException;

		public T Info
		{
			get
			{
				// After a failure, Info keeps throwing the same exception until ClearCache is
				// called.
				if (this.cachedInfo == null && (this.cachedException == null))
				{
					TryGetInfo();
				}

				// re-throw a previously recorded failure
				if (this.cachedException != null)
				{
					// A plain throw of the stored exception resets its stack trace to this point.
					throw this.cachedException;
				}

				return this.cachedInfo;
			}
		}

		public T SafeInfo
		{
			// Returns null instead of throwing, both for a failure now and for one recorded
			// earlier.
			get { return TryGetInfo(); }
		}

		private T TryGetInfo()
		{
			if (this.cachedInfo == null && (this.cachedException == null))
			{
				try
				{
					this.cachedInfo = CreateInstance();
				}
				catch (Exception ex)
				{
					// record the exception and just return null until this is reset
					this.cachedException = ex;
				}
			}

			return this.cachedInfo;
		}

		public bool AlreadyGotInfo
		{
			// False after a failure, and also when CreateInstance returned null; a null result is
			// retried on every access.
			get { return this.cachedInfo != null; }
		}

		/// <summary>
		/// Resetting both fields lets the next access retry CreateInstance.
		/// </summary>
		public void ClearCache()
		{
			this.cachedInfo = null;
			this.cachedException = null;
		}
	}
}
