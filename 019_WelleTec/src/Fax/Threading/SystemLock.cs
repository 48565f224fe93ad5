using System;
using System.Diagnostics;
using System.Threading;

namespace Fax.Threading
{
   /// <summary>
   /// Represents a lock on a system-wide resource.
   /// </summary>
   [DebuggerNonUserCode]
   public class SystemLock : IDisposable
   {
      #region Private Fields

      private readonly string name;
      private Mutex mutex;
      private bool hasLock;
      /// <summary>
      /// Guards hasLock and mutex against concurrent calls on the same instance. The system-wide
      /// exclusion comes from the named mutex.
      /// </summary>
      private readonly object myLock = new object();

      #endregion

      #region Construction

      /// <summary>
      /// Initializes <see cref="SystemLock" />
      /// </summary>
      /// <param name="name">The unique name of the lock to be used.</param>
      /// <exception cref="ArgumentException">
      /// when <paramref name="name"/> is null or empty.</exception>
      public SystemLock( string name )
      {
         if ( string.IsNullOrEmpty(name) )
            throw new ArgumentException("System lock name cannot be null or empty.");

         this.name = name;
      }

      #endregion

      #region Methods

      /// <summary>
      /// Tests if this lock is available for locking by trying to acquire the lock
      /// and then immediately releasing it if it was successful in the acquisition.
      /// </summary>
      /// <returns>
      /// true if the resource is available, false if not.
      /// </returns>
      public bool IsAvailable()
      {
         lock ( myLock )
         {
            // A lock this instance already holds counts as available. Re-acquiring would succeed
            // without any change.
            if ( hasLock )
               return true;

            if ( !TryAcquire() )
               return false;

            // Releases right away, so checking availability never keeps the lock.
            Release();
            return true;
         }
      }

      /// <summary>
      /// Attempts to acquire the lock if not already acquired.
      /// </summary>
      /// <returns>
      /// <c>true</c> if the lock was successfully acquired, otherwise <c>false</c>.
      /// </returns>
      public bool TryAcquire()
      {
         try
         {
            Acquire();
            return true;
         }
         catch
         {
            return false;
         }
      }

      /// <summary>
      /// Acquires the lock if not already acquired.
      /// </summary>
      /// <returns>A disposable object that can be used to control the lifetime of this lock.
      /// When the object is disposed, the lock is released.</returns>
      /// <exception cref="ApplicationException">when an exception occurs
      /// in the process of acquiring the lock.</exception>
      public IDisposable Acquire()
      {
         lock ( myLock )
         {
            // Repeated calls do not nest. A single Release or Dispose frees the lock.
            if ( hasLock )
               return this;

            try
            {
               // Passing initiallyOwned true means hasLock is only set when this call created the
               // named mutex and so owns it.
               mutex = new Mutex( true, Name, out hasLock );
            }
            catch ( Exception ex )
            {
               throw new ApplicationException(
                  string.Format( "Unable to determine if system lock '{0}' is already in use.", Name ), ex );
            }

            // If the mutex already existed, some other holder has it. The handle is closed so this
            // instance keeps no reference to it.
            if ( !hasLock )
            {
               mutex.Close();
               mutex = null;
               throw new ApplicationException( string.Format( "Unable to acquire system lock '{0}'.", Name ) );
            }

            return this;
         }
      }

      /// <summary>
      /// Releases the lock if held.
      /// </summary>
      public void Release()
      {
         lock ( myLock )
         {
            if ( hasLock )
            {
               // A mutex must be released by the thread that acquired it. Calling Release from
               // another thread throws.
               mutex.ReleaseMutex();
               mutex.Close();
               mutex = null;
               hasLock = false;
            }
         }
      }

      #endregion

      #region Properties

      /// <summary>
      /// Gets a value indicating whether this lock is held or not.
      /// </summary>
      public bool HasLock
      {
         get
         {
            return hasLock;
         }
      }

      /// <summary>
      /// Gets the name of this lock.
      /// </summary>
      public string Name
      {
         get
         {
            return name;
         }
      }

      #endregion

      #region Explicit IDisposable Implementation

      /// <summary>
      /// Acquire returns this instance, so disposing its result releases the lock.
      /// </summary>
      void IDisposable.Dispose()
      {
         Release();
      }

      #endregion
   }
}
