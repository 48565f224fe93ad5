// Example for the DM extension (021): plays the DM (eDOCS) client's part here, where the DM client can't be had.
// It loads the extension as the DM client does (IOMEventHandler.Init with the application object), builds the
// document menu for one selected profile (GetMenuItems), runs the "Send Fax via WelleTec" verb on it
// (ExecuteMenuItem: the profile prints itself to the extension's file printer port), and hands a fax file to the
// fax import (IRFWrapper.ImportFile, as the fax utility started by ImportFax with -edocsImportFax does).
// Usage: RFeDocsOMExtender.Example.exe [fax file to import]
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Hummingbird.DM.Extensions.Interop.DOCSObjects;
using RFeDocsOMExtender;

public static class Program
{
    static int Main(string[] args)
    {
        var app = new DmApplication();
        var menu = new DmMenu();
        var profiles = new DmProfiles { new DmProfile("Contract") };
        var extension = new RfMenu();
        ((IOMEventHandler)extension).Init(app);
        ((IOMDocumentMenuSink)extension).GetMenuItems(profiles, menu);
        foreach (var verb in menu.Verbs)
            Console.WriteLine("Menu verb: " + verb.ID + " \"" + verb.Text + "\" state " + verb.State);

        Run("Send fax", () => Console.WriteLine("ExecuteMenuItem returned " + ((IOMDocumentMenuSink)extension).ExecuteMenuItem(profiles, "WELLETECSend")));
        var fax = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "RFeDocsImport.tif");
        if (!File.Exists(fax))
            File.WriteAllBytes(fax, new byte[] { 0x49, 0x49, 0x2A, 0 });
        Run("Fax import", () => Console.WriteLine("ImportFile returned " + RFWrapperFactory.Create().ImportFile("localhost", fax, 1)));
        return 0;
    }

    static void Run(string job, Action action)
    {
        try { action(); }
        catch (Exception e)
        {
            Console.WriteLine(job + " stopped:");
            for (; e != null; e = e.InnerException)
                Console.WriteLine("  " + e.GetType().FullName + ": " + e.Message);
        }
    }
}

class DmApplication : IApplication
{
    public ILibrary CurrentLibrary { get; } = new DmLibrary();
    public string DST { get { return "DST"; } }
}

class DmLibrary : ILibrary
{
    public string UserName { get { return Environment.UserName; } }
    public DOCSForms Forms { get { return null; } }
    public Applications AppInformation { get { return null; } }
    public IProfile CreateProfile(string bstrFormName) { return new DmProfile(bstrFormName); }
}

class DmProfiles : List<IProfile>, IDocProfiles
{
    // The DM collections are indexed from 1.
    public IProfile this[object vIndex] { get { return base[Convert.ToInt32(vIndex) - 1]; } }
}

class DmProfile : IProfile
{
    private readonly string name;
    public DmProfile(string name) { this.name = name; }
    public IVersion CurrentVersion { get { return null; } }
    public Columns Columns { get { return null; } }

    // The DM client prints the document on the default printer, which the extension has made its file printer.
    public bool PrintDoc()
    {
        File.WriteAllText(Path.Combine(Path.GetTempPath(), "RFeDocsOMExtender.pcl"), "\x1bE" + name + "\x1bE");
        Console.WriteLine("DM client: printed " + name);
        return true;
    }

    public void ReleaseDoc() { }
    public bool Save(short sFlags) { return true; }
    public void AddUserDefinedActivity(string bstrDescription) { Console.WriteLine("DM client: activity on " + name + ": " + bstrDescription); }
    public short ShowProfile(short sFlags) { return 1; }
}

class DmVerb : IBCVerb
{
    public string ID { get; set; }
    public string Text;
    public int State;
}

class DmMenu : ControlMenu, IBCEnumVerbs
{
    public readonly List<DmVerb> Verbs = new List<DmVerb>();
    public IBCEnumVerbs GetMenu() { return this; }
    public void AddVerb(string id, string text, string menuId, string afterVerbId, int flags) { Verbs.Add(new DmVerb { ID = id, Text = text }); }
    public void ChangeState(string id, int state) { Verbs.Find(v => v.ID == id).State = state; }
    public IBCVerb this[object vIndex] { get { return Verbs[Convert.ToInt32(vIndex) - 1]; } }
    public int Count { get { return Verbs.Count; } }
    public IEnumerator GetEnumerator() { return Verbs.GetEnumerator(); }
}
