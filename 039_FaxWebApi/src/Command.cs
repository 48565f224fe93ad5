/*
 * Commands carry a Work status object. Clone gives each copy its own Work while still sharing
 * Links and the other fields.
 */
namespace Fax.WebApi 
{
	public abstract class Command : IId
	{
		protected Command()
		{
		}

		public string Id { get; set; }
		public Work Work { get; set; }
		public Link[] Links { get; set; }

		public Command Clone()
		{
			var clone = (Command)MemberwiseClone();
			clone.Work = Work.Clone();
			return clone;
		}
	}

	public abstract class Command<TResult> : Command
	{
		/// <summary>
		/// Work must be a Work&lt;TResult&gt; at runtime, otherwise this cast throws.
		/// </summary>
		public void SetResult(TResult result)
		{
			((Work<TResult>) (Work)).Result = result;
		}
	}
}
