/*
 * Checks that the ribbon helpers create a tab only once, return the same panel when its name is
 * requested again, and add a separator to that reused panel only when the last argument is true.
 * The button must record the command's full class name and the assembly path.
 */
using Autodesk.Revit.UI;
using LorneDex.Tools;
using LorneDex.Tools.Commands;
using Xunit;

namespace LorneDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void RibbonGetsOneTabAndReusesItsPanelWithASeparator()
        {
            var application = new UIControlledApplication(new UIApplication(), new AddInId("LorneDex"));
            string path = typeof(Main).Assembly.Location;

            Assert.True(RibbonBuilder.AddRibbonTab(application, "LorneDex"));
            // A second request for an existing tab name reports false.
            Assert.False(RibbonBuilder.AddRibbonTab(application, "LorneDex"));
            RibbonPanel panel = RibbonBuilder.AddRibbonPanel(application, "LorneDex", "LorneDex", true);
            PushButton button = RibbonBuilder.AddPushButton(panel, "LorneDexShowPanel", "Show Panel", typeof(RegisterCommand), path);

            // Creating the panel with true adds no separator.
            Assert.Equal(0, panel.Separators);
            Assert.Same(panel, RibbonBuilder.AddRibbonPanel(application, "LorneDex", "LorneDex", false));
            Assert.Equal(0, panel.Separators);
            Assert.Same(panel, RibbonBuilder.AddRibbonPanel(application, "LorneDex", "LorneDex", true));
            Assert.Equal(1, panel.Separators);
            Assert.Equal("LorneDex.Tools.Commands.RegisterCommand", button.ClassName);
            Assert.Equal(path, button.AssemblyName);
        }
    }
}
