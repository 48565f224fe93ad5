using System.Runtime.InteropServices;

namespace TaskWizard
{
	/// <summary>
	/// What a task found it must do. From best to worst: Complete, Run, Unknown,
	/// RequiresUserAction, Unsolvable; a collection reports the worst verdict of its tasks.
	/// </summary>
	[ComVisible(false)]
	public enum TaskVerdict
	{
		Unknown,
		Complete,
		Run,
		RequiresUserAction,
		Unsolvable,
	}

	/// <summary>
	/// Compares verdicts by how bad they are.
	/// </summary>
	[ComVisible(false)]
	public static class TaskVerdictExtensions
	{
		private static int Severity(TaskVerdict verdict)
		{
			switch (verdict)
			{
				case TaskVerdict.Complete: return 0;
				case TaskVerdict.Run: return 1;
				case TaskVerdict.Unknown: return 2;
				default: return (int)verdict;
			}
		}

		public static bool IsWorse(this TaskVerdict verdict, TaskVerdict other)
		{
			return Severity(verdict) > Severity(other);
		}

		public static TaskVerdict Worse(this TaskVerdict verdict, TaskVerdict other)
		{
			return other.IsWorse(verdict) ? other : verdict;
		}
	}
}
