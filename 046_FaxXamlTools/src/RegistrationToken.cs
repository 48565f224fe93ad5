/*
 * Collects dependency removers so they can be undone together. Unregister calls each Remove in the
 * order added and then clears the list, so a second call does nothing.
 */
using System.Collections.Generic;

namespace Fax.XamlTools
{
	public class RegistrationToken
	{
		private readonly List<ModelBase.DependencyRemover> removers = new List<ModelBase.DependencyRemover>();

		internal void Add(ModelBase.DependencyRemover remover)
		{
			this.removers.Add(remover);
		}

		/// <summary>
		/// The other token's removers are copied without being cleared from it.
		/// </summary>
		internal void Add(RegistrationToken other)
		{
			foreach (ModelBase.DependencyRemover remover in other.removers)
			{
				this.Add(remover);
			}
		}

		public void Unregister()
		{
			foreach (ModelBase.DependencyRemover remover in this.removers)
			{
				remover.Remove();
			}
			this.removers.Clear();
		}
	}
}
