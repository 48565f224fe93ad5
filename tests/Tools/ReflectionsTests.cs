using System.Reflection;
using WelleTec.Tools.Types;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// Reflections reads and writes members along dotted paths.
	/// </summary>
	public class ReflectionsTests
	{
		struct Corner { public int X; }

		class Owner
		{
			public Owner Next;
			public Corner Corner;
			public int? Count { get; set; }
		}

		[Fact]
		public void ReadsAndWritesMembersAlongPaths()
		{
			var owner = new Owner { Next = new Owner { Count = 3 } };

			// a field in the middle of a property path
			Assert.Equal(3, Reflections.GetPropertyValue("Next.Count", owner));
			// a member of a struct field reaches the owner
			Assert.True(Reflections.SetMemberValue("Corner.X", owner, 5, false, MemberTypes.Field));
			Assert.Equal(5, owner.Corner.X);
			// text converted to a nullable member
			Assert.True(Reflections.SetMemberValue("Count", owner, "7", true, MemberTypes.Property));
			Assert.Equal(7, owner.Count);
			// a nullable member gives a column of its underlying type
			Assert.Equal(typeof(int), Reflections.ObjectToDataTableSchema(owner, "Count").Columns[0].DataType);
		}
	}
}
