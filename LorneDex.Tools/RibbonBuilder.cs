/*
 * Static ribbon helpers: create a tab, find or create a panel on it, and add a push button that
 * runs a named command class from a given assembly file.
 */
using Autodesk.Revit.UI;
using System.Linq;

namespace LorneDex.Tools
{
    public static class RibbonBuilder
    {
        public static bool AddRibbonTab(UIControlledApplication application, string tabName)
        {
            try
            {
                application.CreateRibbonTab(tabName);
            }
            catch
            {
                // Any exception from creating the tab becomes false, so a failed creation never
                // stops the caller.
                return false;
            }
            return true;
        }

        public static RibbonPanel AddRibbonPanel(UIControlledApplication application, string tabName, string panelName, bool addSeparator)
        {
            var panel = application.GetRibbonPanels(tabName).FirstOrDefault(x => x.Name == panelName);
            if (panel == null)
            {
                panel = application.CreateRibbonPanel(tabName, panelName);
            }
            else if(addSeparator)
            {
                panel.AddSeparator();
            }

            return panel;
        }

        public static PushButton AddPushButton(RibbonPanel panel, string name, string title,
                        System.Type targetClass, string path)
        {
            return panel.AddItem(new PushButtonData(name, title, path, targetClass.FullName)) as PushButton;
        }
    }
}
