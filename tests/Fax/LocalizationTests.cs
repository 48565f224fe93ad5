/*
 * Fills a temporary localization folder with XmlLocalizationDataStore in the constructor and
 * deletes it in Dispose, so each test starts from the same four entries. Lookups go through
 * LocalizationProvider, which returns a stored translation, the invariant text or the caller's
 * reference text. The provider collects texts that are missing or that differ from the reference,
 * and those are written as an XLIFF file and read back. Further tests cover lookups on another
 * thread, XLIFF parsing, failed and retried commits, key removal, chunk file naming on parallel
 * threads, best-match language choice, the licensing fallback and feedback markers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Fax.Localization;
using Fax.Localization.Xliff;
using Fax.Storage;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Localization lookup: translations kept as XML chunk files by XmlLocalizationDataStore, looked up through
    /// LocalizationProvider (cache, language chain of the registered NullLanguageLicensor: invariant and English),
    /// and the change requests for missing or changed texts written as an XLIFF file.
    /// </summary>
    public class LocalizationTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps parallel runs and leftover folders from colliding.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "FaxLocalizationTests-" + Guid.NewGuid().ToString("N"));

        public LocalizationTests()
        {
            var store = new XmlLocalizationDataStore(folder, null);
            // The empty language is the invariant entry. The entries are written to disk by
            // CommitChanges.
            store.Put("Fax", "Sent", "", "Fax sent");
            store.Put("Fax", "Sent", "en", "Your fax has been sent");
            store.Put("Fax", "Sent", "de", "Fax gesendet");
            store.Put("Fax", "Failed", "", "Fax failed");
            store.CommitChanges();
        }

        public void Dispose() { Directory.Delete(folder, true); }

        LocalizationProvider NewProvider() { return new LocalizationProvider(new XmlLocalizationDataStore(folder, null)); }

        [Fact]
        public void LooksUpTranslationsFromFilesAndWritesChangeRequestsAsXliff()
        {
            var provider = NewProvider();

            // en-GB has no entry of its own, so the English entry is returned. The invariant
            // culture returns the invariant text.
            Assert.Equal("Your fax has been sent", provider.Localize("Fax", "Sent", new CultureInfo("en-GB"), "Fax sent"));
            Assert.Equal("Fax sent", provider.Localize("Fax", "Sent", CultureInfo.InvariantCulture, "Fax sent"));
            // For Failed the stored invariant text differs from the reference, and Cover is not
            // stored at all. Both come back as the reference text, and both later appear in the
            // XLIFF with that text as their source.
            Assert.Equal("Fax failed: {0}", provider.Localize("Fax", "Failed", new CultureInfo("en-GB"), "Fax failed: {0}"));
            Assert.Equal("Cover page", provider.Localize("Fax", "Cover", new CultureInfo("en-GB"), "Cover page"));

            // RequestChanges writes ChangeRequests_test.xlf into the folder, with 9.3.1 as its
            // build number. Sent matched its reference, so it gets no translation unit.
            new XliffLocalizationChangeHandler(folder).RequestChanges("test", new Version(9, 3, 1), provider.GetMissingData(), provider.GetChangedData());

            var xliff = new XmlStorageProvider { Uri = Path.Combine(folder, "ChangeRequests_test.xlf") }.Load<XliffDocument>();
            Assert.Equal("9.3.1", xliff.File.BuildNumber);
            Assert.Equal("Fax failed: {0}", xliff.FindTranslationUnit("Fax", "Failed").Source.Text);
            Assert.Equal("Cover page", xliff.FindTranslationUnit("Fax", "Cover").Source.Text);
            Assert.Null(xliff.FindTranslationUnit("Fax", "Sent"));
        }

        [Fact]
        public void ListsChangedTextsWhileAnotherThreadLocalizes()
        {
            var provider = NewProvider();
            // This lookup records one changed text, because the stored "Fax sent" differs from the
            // reference "Fax was sent". While the other task looks up 2000 keys that are not
            // stored, the loop keeps reading GetChangedData, and every read must hold exactly that
            // one entry.
            provider.Localize("Fax", "Sent", CultureInfo.InvariantCulture, "Fax was sent");
            var localizing = System.Threading.Tasks.Task.Run(() =>
            {
                for (var i = 0; i < 2000; i++)
                    provider.Localize("Fax", "Text" + i, CultureInfo.InvariantCulture, "Text " + i);
            });
            while (!localizing.IsCompleted)
                Assert.Equal("Fax was sent", provider.GetChangedData().Single().Value);
            localizing.Wait();
        }

        [Fact]
        public void ReadsXliffWithTextAndWithoutWhitespaceBetweenElements()
        {
            // The XML has stray text ('notes', 'stray') and no whitespace between its tags.
            // Reading it on a task with a ten-second limit makes a reader that never ends fail the
            // test instead of stalling the run.
            const string xml = "<xliff version=\"1.0\"><file original=\"Fax\" source-language=\"en\"><header>notes</header>"
                + "<body>stray<trans-unit id=\"Fax.Sent\"><source>Fax sent</source><target>Fax gesendet</target></trans-unit></body></file></xliff>";
            var read = System.Threading.Tasks.Task.Run(() => (XliffDocument)new System.Xml.Serialization.XmlSerializer(typeof(XliffDocument)).Deserialize(new StringReader(xml)));
            Assert.True(read.Wait(TimeSpan.FromSeconds(10)), "reading the XLIFF did not end");

            var unit = read.Result.File.Body.TranslationUnits.Find("Fax.Sent");
            Assert.Equal("Fax sent|Fax gesendet", unit.Source.Text + "|" + unit.Target.Text);
        }

        [Fact]
        public void FailedCommitThrowsAndKeepsTheChangesForTheNextCommit()
        {
            // A plain file named 'blocked' stands where the Languages folder's parent must be, so
            // the first commit throws. Once the file is deleted, the second commit writes the
            // change the store still holds, and a fresh store reads it back.
            var blocked = Path.Combine(folder, "blocked");
            File.WriteAllText(blocked, "a file where the data folder should be");
            var store = new XmlLocalizationDataStore(Path.Combine(blocked, "Languages"), null);
            store.Put("Fax", "Sent", "", "Fax sent");

            Assert.ThrowsAny<Exception>(() => store.CommitChanges());
            File.Delete(blocked);
            store.CommitChanges();
            Assert.Equal("Fax sent", new XmlLocalizationDataStore(Path.Combine(blocked, "Languages"), null).Get("Fax", "Sent", new[] { "" }).Value);
        }

        [Fact]
        public void RemoveTakesTheKeyOutOfEveryLanguage()
        {
            var store = new XmlLocalizationDataStore(folder, null);
            // Remove is given no language and takes Sent out of the invariant, en and de entries.
            // A new store reading from disk finds it in none of them.
            store.Remove("Fax", "Sent");
            store.CommitChanges();
            Assert.Null(new XmlLocalizationDataStore(folder, null).Get("Fax", "Sent", new[] { "de", "en", "" }));
        }

        [Fact]
        public void ChunkersOnTwoThreadsNameTheirOwnFiles()
        {
            // Each task creates 20000 chunkers and checks that every new chunk is named
            // 'pool#language.xml' from its own arguments. With two tasks running at once, a name
            // built from the other thread's pool or language would fail the check.
            Func<string, string, System.Threading.Tasks.Task<bool>> names = (pool, language) => System.Threading.Tasks.Task.Run(() =>
                Enumerable.Range(0, 20000).All(i => new XmlChunker(folder, null).CreateEmpty(pool, language).Descriptor.FileName == pool + "#" + language + ".xml"));
            var german = names("Fax", "de");
            var french = names("CoverSheets", "fr-CA");
            Assert.True(german.Result && french.Result);
        }

        [Fact]
        public void BestMatchSkipsTheInvariantLanguage()
        {
            // For de-AT, de-DE is chosen over the invariant entry. For an empty request, en is
            // chosen from a list that has no invariant entry.
            Assert.Equal("de-DE", LocalizationHelper.TryFindBestMatch(new[] { "", "de-DE" }, "de-AT"));
            Assert.Equal("en", LocalizationHelper.TryFindBestMatch(new[] { "de-DE", "en" }, ""));
        }

        [Fact]
        public void UnlicensedLanguagesFallBackToTheReferenceText()
        {
            // NullLanguageLicensor licenses only the invariant language and English.
            Assert.Equal("Fax sent", NewProvider().Localize("Fax", "Sent", new CultureInfo("de-DE"), "Fax sent"));
        }

        [Fact]
        public void FeedbackMarksHowTheTextWasFound()
        {
            var provider = NewProvider();
            // With feedback on, the result is wrapped in markers: '$' for a stored translation,
            // '-' for a key that is not stored, and '~' for a stored text that differs from the
            // reference.
            provider.EnableFeedback = true;

            Assert.Equal("$Your fax has been sent$", provider.Localize("Fax", "Sent", new CultureInfo("en-GB"), "Fax sent"));
            Assert.Equal("-Cover page-", provider.Localize("Fax", "Cover", new CultureInfo("en-GB"), "Cover page"));
            Assert.Equal("~Fax failed: {0}~", provider.Localize("Fax", "Failed", new CultureInfo("en-GB"), "Fax failed: {0}"));
        }
    }
}
