// Host example, beside the Revit stand-in: the shortest program that does Revit's part at
// startup. It reads the add-in manifest, loads the assembly it names, calls OnStartup with the
// stand-in's UIControlledApplication, prints the ribbon it got, and calls OnShutdown.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string manifest = Path.GetFullPath(args[0]);
            XElement addIn = XDocument.Load(manifest).Root.Element("AddIn");
            string assemblyPath = Path.Combine(Path.GetDirectoryName(manifest), (string)addIn.Element("Assembly"));
            var application = (IExternalApplication)Assembly.LoadFrom(assemblyPath).CreateInstance((string)addIn.Element("FullClassName"));
            var controlledApplication = new UIControlledApplication(new UIApplication(), new AddInId((string)addIn.Element("Name")));

            Console.WriteLine($"OnStartup: {application.OnStartup(controlledApplication)}");
            foreach (var tab in controlledApplication.Tabs)
            {
                Console.WriteLine($"Tab {tab.Key}");
                foreach (RibbonPanel panel in tab.Value)
                {
                    Console.WriteLine($"  Panel {panel.Name}");
                    foreach (PushButton button in panel.GetItems())
                    {
                        Console.WriteLine($"    Button {button.ItemText}: {button.ClassName}");
                    }
                }
            }
            Console.WriteLine($"OnShutdown: {application.OnShutdown(controlledApplication)}");
        }
    }
}
