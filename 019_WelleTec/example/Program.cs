// Example for WelleTec.Tools (019): plays the service exe that Manager drives, which no part holds. Its Manager adds one
// ServiceProcess that counts the words of each *.txt file in the folder named by its WatchFolder setting (a ServiceSettings
// field: the service's registry key, or /settings.WatchFolder=<folder> on the command line), and Manager.Run runs the mode
// asked for: /diag (the process in-process behind the diagnostics window), /control (the control panel), /install, ...
// The counts go to the trace (diagnostics window) and to the console, which Manager.Run points at <exe>.log; once
// Manager.Run returns, the program prints its return code and that log.
// Usage: WelleTec.Tools.Example.exe /diag|/control|/install ... [/settings.WatchFolder=<folder>] [/q]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Service;

namespace WelleTec.Tools.Example;

public static class Program
{
    [STAThread]
    static int Main()
    {
        TextWriter console = Console.Out;
        int rc = Manager.Run(new WordCountManager());
        Console.SetOut(console);
        string log = Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, ".log");
        Console.WriteLine("Manager.Run returned " + rc + "; " + log + ":");
        Console.Write(File.ReadAllText(log));
        return rc;
    }
}

[Serializable]
public class WordCountSettings : ServiceSettings
{
    [Serialize("WatchFolder")]
    string watchFolder = string.Empty;
    [System.ComponentModel.Category("Word count"), System.ComponentModel.Description("Folder whose text files are counted.")]
    public string WatchFolder { get { return watchFolder; } set { watchFolder = value; } }
}

class WordCountManager : Manager
{
    public WordCountManager() : base("WordCountSvc", "Word Count Service {0}", "Counts the words of dropped text files",
        "Word Count{0} Control Panel{1}", "Word count settings", "Word Count{0} Diagnostics{1}", "Word count diagnostics",
        "Word Count{0} Status{1}", "Word count status", null, "WordCount", "WordCount", new Version(1, 0), null, null, null,
        null, typeof(WordCountSettings), ServiceStartMode.Manual, null, null, ServiceInstanceMode.Single, ServiceFeatures.None, "WelleTec") { }

    public override void SetupProcesses() { AddProcess(new WordCountProcess()); }
}

class WordCountProcess : ServiceProcess
{
    Thread worker;

    public WordCountProcess() { strProcessName = "Word Count"; bCritical = true; }

    protected override bool OnStart()
    {
        base.OnStart();
        string folder = ((WordCountSettings)Manager.Settings).WatchFolder;
        if (!Directory.Exists(folder))
        {
            Trace.WriteLine("Watch folder '" + folder + "' does not exist.", "Error");
            return false;
        }
        var seen = new HashSet<string>();
        worker = new Thread(() =>
        {
            do
                foreach (string file in Directory.GetFiles(folder, "*.txt"))
                    if (seen.Add(file))
                    {
                        string line = Path.GetFileName(file) + ": " + File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length + " words";
                        Trace.WriteLine(line, "Info");
                        Console.WriteLine(line);
                    }
            while (!CheckStopAndPause(TimeSpan.FromSeconds(1)));
        }) { Name = DisplayName };
        worker.Start();
        return true;
    }

    protected override void OnStop() { base.OnStop(); worker?.Join(); }
}
