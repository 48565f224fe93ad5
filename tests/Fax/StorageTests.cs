/*
 * Saves, loads and deletes settings objects in a per-test temporary folder that Dispose removes.
 * XmlStore keeps one object in a file named after its type, and it moves an unreadable file aside
 * with an '.error' suffix. XmlStorageProvider saves and loads through its Uri and must keep
 * working after a failed call. XmlMultiStore keeps one file per item and reads back only its own
 * type from a shared folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Fax.Storage;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Storage of settings objects as files: XmlStore (DataContract XML, one item per file), XmlMultiStore
    /// (one file per item, named by type and id) and XmlStorageProvider (XmlSerializer, through
    /// StorageProvider's Load/Save/Exists/Delete).
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps parallel runs and leftover folders from colliding.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "FaxStorageTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() { if (Directory.Exists(folder)) Directory.Delete(folder, true); }

        [DataContract(Namespace = "")]
        public class LineSettings
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public int Retries { get; set; }
        }

        [DataContract(Namespace = "")]
        public class Job : IHasId<int> { [DataMember] public int Id { get; set; } }

        [DataContract(Namespace = "")]
        public class JobStep : IHasId<int> { [DataMember] public int Id { get; set; } }

        /// <summary>
        /// Slot is a composite id whose ToString gives '-1' for N = 1, a text with a leading dash.
        /// The last test checks that a Batch keyed by it can be saved and found again.
        /// </summary>
        [DataContract(Namespace = "")]
        public class Slot { [DataMember] public int N { get; set; } public override string ToString() { return "-" + N; } }

        [DataContract(Namespace = "")]
        public class Batch : IHasId<Slot> { [DataMember] public Slot Id { get; set; } }

        [Fact]
        public void SavesLoadsAndDeletesItems()
        {
            var store = new XmlStore<LineSettings>(folder);
            // The file name comes from the type name inside the store's folder. With no file
            // present, TryLoad returns null instead of throwing.
            Assert.Equal(Path.Combine(folder, "LineSettings.xml"), store.Path);
            Assert.Null(store.TryLoad());

            store.Save(new LineSettings { Name = "Line 1", Retries = 3 });
            var loaded = new XmlStore<LineSettings>(folder).Load();
            Assert.Equal("Line 1", loaded.Name);
            Assert.Equal(3, loaded.Retries);

            // The 'sub' folder does not exist yet, so CanLoad is false; the Save below succeeds
            // there anyway, after which CanLoad turns true.
            var provider = new XmlStorageProvider { Uri = Path.Combine(folder, "sub", "line.xml") };
            Assert.False(provider.CanLoad);
            provider.Save(new LineSettings { Name = "Line 2", Retries = 5 });
            Assert.True(provider.CanLoad);
            Assert.Equal(5, provider.Load<LineSettings>().Retries);

            store.Delete();
            Assert.False(store.Exists());
            // Once the file is gone, Load and Delete throw ItemNotFoundException, while TryDelete
            // reports false.
            Assert.Throws<ItemNotFoundException>(() => store.Load());
            Assert.Throws<ItemNotFoundException>(() => store.Delete());
            Assert.False(store.TryDelete());
        }

        [Fact]
        public void ShelvesAnUnreadableFile()
        {
            var store = new XmlStore<LineSettings>(folder);
            File.WriteAllText(store.Path, "<LineSettings><Name>broken");

            // The failed load renames the file to its path plus '.error'. It then no longer stands
            // in TryLoad's way, which returns null.
            Assert.ThrowsAny<Exception>(() => store.Load());
            Assert.False(File.Exists(store.Path));
            Assert.True(File.Exists(store.Path + ".error"));
            Assert.Null(store.TryLoad());
        }

        [Fact]
        public void WrappedProviderWorksAfterAFailedLoadOrSave()
        {
            // Save throws while no Uri is set, and Load throws at a path that has no file yet. The
            // same provider must still save and load normally afterwards.
            var provider = new XmlStorageProvider { WrapperName = "Settings" };
            Assert.ThrowsAny<Exception>(() => provider.Save(new LineSettings()));
            provider.Uri = Path.Combine(folder, "wrapped.xml");
            Assert.ThrowsAny<Exception>(() => provider.Load<LineSettings>());

            provider.Save(new LineSettings { Name = "Line 3", Retries = 7 });
            Assert.Equal(7, provider.Load<LineSettings>().Retries);
        }

        [Fact]
        public void MultiStoreKeepsToItsOwnTypeInASharedFolder()
        {
            var jobs = new XmlMultiStore<Job, int>(folder);
            var steps = new XmlMultiStore<JobStep, int>(folder);
            jobs.Save(new Job { Id = 4 });
            steps.Save(new JobStep { Id = 2 });

            // Only the Job with id 4 is loaded, not the JobStep saved to the same folder. Delete
            // with no argument returns 1, and steps.Load(2) still finds the JobStep, so only the
            // job's file was deleted.
            Assert.Equal(new[] { 4 }, jobs.Load().Select(job => job.Id));
            Assert.Equal(1, jobs.Delete());
            Assert.Equal(2, steps.Load(2).Id);

            var batches = new XmlMultiStore<Batch, Slot>(folder);
            batches.Save(new Batch { Id = new Slot { N = 1 } });
            Assert.Equal(1, batches.Load().Count());
        }
    }
}
