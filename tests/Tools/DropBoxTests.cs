using System;
using System.IO;
using System.Threading;
using Xunit;
using DropBox = WelleTec.Tools.IO.DropBox;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// The drop box queues the files already in its folder and those that arrive after Start.
	/// </summary>
	public class DropBoxTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "DropBoxTests-" + Guid.NewGuid().ToString("N"));

		public void Dispose() { System.IO.Directory.Delete(folder, true); }

		/// <summary>Writes a fax file into the folder as soon as the first file found by Start is queued.</summary>
		class ArrivingBox : DropBox
		{
			readonly string arriving;
			public ArrivingBox(string folder, string arriving) : base(folder, "*.txt", false) { this.arriving = arriving; }
			protected override void OnEnqueued()
			{
				base.OnEnqueued();
				if (!System.IO.File.Exists(arriving))
					System.IO.File.WriteAllText(arriving, "fax 2");
			}
		}

		[Fact]
		public void AFileArrivingWhileStartScansIsQueued()
		{
			System.IO.Directory.CreateDirectory(folder);
			System.IO.File.WriteAllText(Path.Combine(folder, "fax1.txt"), "fax 1");
			var box = new ArrivingBox(folder, Path.Combine(folder, "fax2.txt"));
			box.Start();
			for (int i = 0; i < 50 && box.Count < 2; i++)
				Thread.Sleep(100);
			box.Stop();

			Assert.Equal("fax1.txt|fax2.txt", Path.GetFileName(box.Dequeue()) + "|" + Path.GetFileName(box.Dequeue()));
		}
	}
}
