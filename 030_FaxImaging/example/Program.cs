// Example for Fax.Imaging (030): plays the part of the code that hands fax files to TiffHelper. For each TIFF given it
// prints the page count (GetImageCount), the page sizes (GetImageDimensions) and each page's resolution (GetImageResolution),
// then combines the files into the output file (Combine) and prints the combined file the same way. A file that TiffHelper
// can't read stops the run with TiffHelper's own exception and exit code 1.
// Usage: Fax.Imaging.Example.exe <output.tif> <input.tif> [<input.tif>...]
using System;
using System.Linq;
using Fax.Imaging.Tiff;

public static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("Usage: Fax.Imaging.Example.exe <output.tif> <input.tif> [<input.tif>...]");
            return 2;
        }
        var output = args[0];
        var inputs = args.Skip(1).ToList();
        var file = "";
        try
        {
            foreach (var input in inputs)
                PrintPages(file = input);

            file = output;
            var pages = TiffHelper.Combine(inputs, output);
            Console.WriteLine("Combined " + inputs.Count + " file(s) into " + output + ": " + pages + " page(s).");
            PrintPages(output);
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine(file + ": " + e.GetType().FullName + ": " + e.Message);
            return 1;
        }
    }

    /// <summary>Prints what TiffHelper reads from the file: its page count, then each page's size and resolution.</summary>
    static void PrintPages(string file)
    {
        var count = TiffHelper.GetImageCount(file);
        var sizes = TiffHelper.GetImageDimensions(file);
        Console.WriteLine(file + ": " + count + " page(s)");
        for (var i = 0; i < count; i++)
        {
            var resolution = TiffHelper.GetImageResolution(file, i);
            Console.WriteLine("  page " + (i + 1) + ": " + sizes[i].Width + " x " + sizes[i].Height + " px, "
                + resolution.Width + " x " + resolution.Height + " dpi");
        }
    }
}
