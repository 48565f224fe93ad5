using System;
using System.Collections;
using System.Collections.Generic;
using Hummingbird.DM.Extensions.Interop.DOCSObjects;
using RFeDocsOMExtender;
using Xunit;

namespace Fax.Suite.Tests.DM
{
    /// <summary>
    /// Plays the DM client's part for the DM extension: loads RfMenu, builds the document menu and runs its verbs.
    /// The fax wrapper first looks the product up in Windows Installer, which is not here: that is as far as the
    /// send and import jobs get on this machine.
    /// </summary>
    [Collection("WinForms")]
    public class DmExtensionTests
    {
        [Fact]
        public void SendFaxVerbIsOfferedForASelectionAndStopsAtTheProductLookup()
        {
            var extension = new RfMenu();
            var menu = new Menu();
            var profiles = new Profiles { null };
            ((IOMEventHandler)extension).Init(null);
            ((IOMDocumentMenuSink)extension).GetMenuItems(profiles, menu);
            ((IOMDocumentMenuSink)extension).GetMenuItems(new Profiles(), menu);

            // Added once however often the menu is built; disabled without a selection.
            Assert.Equal("WELLETECSend", Assert.Single(menu.Verbs).ID);
            Assert.Equal("Send Fax via WelleTec", menu.Verbs[0].Text);
            Assert.Equal(131075, menu.Verbs[0].State);

            var e = Assert.ThrowsAny<Exception>(() => ((IOMDocumentMenuSink)extension).ExecuteMenuItem(profiles, "WELLETECSend"));
            Assert.IsType<DllNotFoundException>(e.GetBaseException());
            Assert.Contains("Msi", e.GetBaseException().Message, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void FaxImportStopsAtTheProductLookup()
        {
            var e = Assert.ThrowsAny<Exception>(() => RFWrapperFactory.Create().ImportFile("localhost", "fax.tif", 1));
            Assert.IsType<DllNotFoundException>(e.GetBaseException());
        }

        class Profiles : List<IProfile>, IDocProfiles
        {
            public IProfile this[object vIndex] { get { return base[Convert.ToInt32(vIndex) - 1]; } }
        }

        class Verb : IBCVerb
        {
            public string ID { get; set; }
            public string Text;
            public int State;
        }

        class Menu : ControlMenu, IBCEnumVerbs
        {
            public readonly List<Verb> Verbs = new List<Verb>();
            public IBCEnumVerbs GetMenu() { return this; }
            public void AddVerb(string id, string text, string menuId, string afterVerbId, int flags) { Verbs.Add(new Verb { ID = id, Text = text }); }
            public void ChangeState(string id, int state) { Verbs.Find(v => v.ID == id).State = state; }
            public IBCVerb this[object vIndex] { get { return Verbs[Convert.ToInt32(vIndex) - 1]; } }
            public int Count { get { return Verbs.Count; } }
            public IEnumerator GetEnumerator() { return Verbs.GetEnumerator(); }
        }
    }
}
