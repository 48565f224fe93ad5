// Example for the performance counters library (001): plays the caller's part. It creates a category with the counters
// named on the command line (AlertmonPerformceCounters.CreateCategory), sets each counter's value (UpdateCounter) and
// reads the category back through System.Diagnostics (PerformanceCounterCategory, PerformanceCounter).
// With -set it only sets the values, as a caller does on a category created before (by an installer or an earlier run).
// (Mono keeps a custom category only in the process that created it, so there -set finds no category.)
// Usage: AlertmonNET.Example.exe [-set] <category> <counter>=<value> [<counter>=<value>...]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using AlertmonNET;

public static class Program
{
    static int Main(string[] args)
    {
        bool setOnly = args.Length > 0 && args[0] == "-set";
        int first = setOnly ? 1 : 0;
        if (args.Length < first + 2)
        {
            Console.WriteLine("Usage: AlertmonNET.Example.exe [-set] <category> <counter>=<value> [<counter>=<value>...]");
            return 2;
        }
        string category = args[first], error;
        var values = new List<KeyValuePair<string, long>>();
        for (int i = first + 1; i < args.Length; i++)
        {
            int eq = args[i].IndexOf('=');
            long value;
            if (eq < 1 || !long.TryParse(args[i].Substring(eq + 1), out value))
            {
                Console.WriteLine("Not <counter>=<value>: " + args[i]);
                return 2;
            }
            values.Add(new KeyValuePair<string, long>(args[i].Substring(0, eq), value));
        }

        var counters = new AlertmonPerformceCounters();
        if (!setOnly)
        {
            var descriptions = values.ConvertAll(v => new MonitorDescription { Name = v.Key, Description = v.Key + " (AlertmonNET.Example)" });
            bool created = counters.CreateCategory(category, "Counters of AlertmonNET.Example", descriptions, out error);
            Console.WriteLine("CreateCategory(\"" + category + "\", " + values.Count + " counters) returned " + created + (created ? "" : ": " + error));
            if (!created)
                return 1;
        }
        foreach (var v in values)
        {
            bool updated = counters.UpdateCounter(category, v.Key, null, v.Value, out error);
            Console.WriteLine("UpdateCounter(\"" + category + "\", \"" + v.Key + "\", " + v.Value + ") returned " + updated + ": " + error);
            if (!updated)
                return 1;
        }

        Console.WriteLine("Category \"" + category + "\" read back:");
        foreach (var counter in new PerformanceCounterCategory(category).GetCounters())
            using (counter)
                Console.WriteLine("  " + counter.CounterName + " (" + counter.CounterType + ") = " + counter.RawValue);
        return 0;
    }
}
