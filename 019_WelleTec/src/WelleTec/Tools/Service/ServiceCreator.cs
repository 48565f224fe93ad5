using System;
using System.Collections;
using System.Configuration.Install;

namespace WelleTec.Tools.Service
{
	/// <summary>
	/// Summary description for ServiceCreator.
	/// </summary>
	public class ServiceCreator : System.Configuration.Install.Installer
	{

		Manager manager;

		/// <summary>
		/// Leaves manager null. Install, Commit, Rollback and Uninstall all call manager, so use
		/// the other constructor.
		/// </summary>
		public ServiceCreator()
		{
		}

		/// <summary>
		/// Constructs the service creator with the specified manager.  Set addEventLogInstaller to false if the event log installer is like to cause problems
		/// at this level (i.e. it has already been added by the .NET framework)
		/// </summary>
		/// <param name="manager"></param>
		public ServiceCreator(Manager manager, bool addEventLogInstaller = true) : this()
		{
			this.manager = manager;
			if (addEventLogInstaller)
			{
				// Event Log Installer:
				// Event Log Installer
				System.Diagnostics.EventLogInstaller eventLogInstaller;
				eventLogInstaller = new System.Diagnostics.EventLogInstaller();
				// Source should be the same as the service name.
				eventLogInstaller.Source = manager.ServiceName;
				// Every service built from this base registers its source in the same "WelleTec"
				// log.
				eventLogInstaller.Log = "WelleTec";


				// Add Installers to the specified collection.
				// eventLogInstaller is an instance of the
				// EventLogInstaller type
				Installers.Add(eventLogInstaller);
			}
		}

		public override void Install(IDictionary dictState)
		{
			try     // Avoid the annoying (System.ArgumentException)
			{
				base.Install(dictState);
			}
			catch(System.ArgumentException e)
			{
				// Only an ArgumentException whose message says the item already exists is
				// swallowed, so a reinstall can continue. Any other ArgumentException is rethrown.
				if (!e.Message.Contains("already exists on the local computer."))
				{
					throw;
				}
			}
			finally
			{
				// Runs even when base.Install threw, before that exception propagates.
				manager.Install(dictState);
			}
		}

		public override void Commit(IDictionary dictState)
		{
			// Commit and Rollback run the base first, then the manager.
			base.Commit(dictState);
			manager.Commit(dictState);
        }
		
		public override void Rollback(IDictionary dictState)
		{
			base.Rollback(dictState);
			manager.Rollback(dictState);
        }
		
		public override void Uninstall(IDictionary dictState)
		{
			// This is the reverse of install order: the manager uninstalls before the base removes
			// the event log source.
			manager.Uninstall(dictState);
			base.Uninstall(dictState);
        }

    }
}
