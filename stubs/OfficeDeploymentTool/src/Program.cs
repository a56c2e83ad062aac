// Plain stand-in for the Office Deployment Tool (files\setup.exe, a host program that the distribution ships):
// "/configure <file>" prints what the configuration asks for and installs nothing.
using System;
using System.Linq;
using System.Xml.Linq;

internal static class Program
{
    private static int Main(string[] args)
    {
        // Only /configure is accepted here; the real tool also takes other modes such as
        // /download, which get this usage message.
        if (args.Length < 2 || !args[0].Equals("/configure", StringComparison.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine("Usage: setup /configure <configuration file>");
            return 1;
        }

        XElement add;
        try
        {
            add = XElement.Load(args[1]).Element("Add") ?? new XElement("Add");
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("Cannot read the configuration: " + ex.Message);
            return 2;
        }

        Console.WriteLine("Configuration: " + args[1]);
        foreach (XElement product in add.Elements("Product"))
            Console.WriteLine("Product: " + (string)product.Attribute("ID") + " ("
                + string.Join(", ", product.Elements("Language").Select(l => (string)l.Attribute("ID"))) + ")");
        Console.WriteLine("OfficeClientEdition: " + (string)add.Attribute("OfficeClientEdition"));
        Console.WriteLine("SourcePath: " + (string)add.Attribute("SourcePath"));
        Console.WriteLine("Channel: " + (string)add.Attribute("Channel"));
        Console.WriteLine("Nothing was installed: this is a stand-in for the Office Deployment Tool.");
        return 0;
    }
}
