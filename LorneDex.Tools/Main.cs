/*
 * Revit calls OnStartup once as the add-in loads. It stores the add-in's manifest name and loads
 * helper libraries from the add-in folder. It reads a UIApplication out of the startup object by
 * reflection so the register command can run at once. It then fills one panel on the custom tab
 * with push buttons, each naming this assembly file and a command class that the host runs when
 * the button is clicked. OnShutdown releases nothing and always reports success.
 */
using Autodesk.Revit.UI;
using LorneDex.Common.ViewModels;
using LorneDex.Tools.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Resources = LorneDex.Tools.Properties.Resources;

namespace LorneDex.Tools
{
    /// <summary>
    /// Add-in entry point. It loads dependencies, runs the register command and builds the LorneDex
    /// tab with three buttons.
    /// </summary>
    public class Main : IExternalApplication
    {
        /// <summary>
        /// Shared by tab creation and panel lookup, so both calls target the same tab.
        /// </summary>
        private const string _lorneDexTab = "LorneDex";

        /// <summary>
        /// Set from the add-in manifest name during startup; static so other code can read it
        /// without holding this instance.
        /// </summary>
        public static string PluginName { get; set; }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            PluginName = application.ActiveAddInId.GetAddInName();

            // Runs before the register command, so the listed libraries are already loaded when it
            // executes.
            LoadAssembly();

            // The UIApplication is read by reflection from the non-public instance field
            // m_uiapplication; if no such field exists, the ?. yields null and runApp is null too.
            var runApp = (UIApplication)application.GetType()
                           .GetField("m_uiapplication", BindingFlags.NonPublic | BindingFlags.Instance)
                           ?.GetValue(application);

            // The register command runs here directly at startup, outside any button click, with
            // the reflected UIApplication.
            Commands.RegisterCommand externalCommand = new Commands.RegisterCommand();
            externalCommand.Execute(runApp);

            // Create a custom ribbon tab
            RibbonBuilder.AddRibbonTab(application, _lorneDexTab);

            // Add a new ribbon panel
            var beamControlPanel = RibbonBuilder.AddRibbonPanel(application, _lorneDexTab, "LorneDex", true);

            // Every button is given this assembly's file path as the file that holds its command
            // class.
            string path = Assembly.GetExecutingAssembly().Location;

            //Create a push button in the ribbon panel
            var button = RibbonBuilder.AddPushButton(beamControlPanel, "LorneDexShowPanel", "Show Panel", typeof(Commands.RegisterCommand), path);
            // GetHbitmap makes a GDI bitmap that CreateBitmapSourceFromHBitmap turns into a WPF
            // image; no palette and an empty rectangle mean the whole bitmap is used. Image is the
            // small icon and LargeImage the large one.
            button.Image = Imaging.CreateBitmapSourceFromHBitmap(
                        Resources.icon16x10.GetHbitmap(),
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

            button.LargeImage = Imaging.CreateBitmapSourceFromHBitmap(
                        Resources.icon32x19.GetHbitmap(),
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

            button.ToolTip = "The plugin will allow a designer to place one or more BMA 360(s) in a CAD drawing of a room and view the beam coverage of the installed beamformers.";

            var btnDimension = RibbonBuilder.AddPushButton(beamControlPanel, "ClearDimension", "Dimension", typeof(Commands.DimensionCommand), path);
            btnDimension.Image = Imaging.CreateBitmapSourceFromHBitmap(
                        Resources.dimension_16x16.GetHbitmap(),
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

            btnDimension.LargeImage = Imaging.CreateBitmapSourceFromHBitmap(
                        Resources.dimension_32x32.GetHbitmap(),
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

            btnDimension.ToolTip = "Allows user to create/remove dimensions.";

            var btnEdit = RibbonBuilder.AddPushButton(beamControlPanel, "ClearEdit", "Edit Pattern", typeof(Commands.EditCommand), path);
            btnEdit.Image = Imaging.CreateBitmapSourceFromHBitmap(
                        Resources.edit_16x8.GetHbitmap(),
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

            btnEdit.LargeImage = Imaging.CreateBitmapSourceFromHBitmap(
                        Resources.edit_32x16.GetHbitmap(),
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

            btnEdit.ToolTip = "Allows user to edit beamformers.";

            return Result.Succeeded;
        }

        /// <summary>
        /// Each listed library is loaded from the folder this assembly sits in, and any file that
        /// is not there is skipped. The try wraps the whole loop, so an exception from one load
        /// stops the remaining loads and is swallowed, and startup carries on.
        /// </summary>
        private void LoadAssembly()
        {
            try
            {
                List<string> libraries = new List<string>();
                libraries.Add("microsoft.xaml.behaviors.dll");
                libraries.Add("controlzex.dll");
                libraries.Add("mahapps.metro.dll");
                libraries.Add("lornedex.windows.dll");

                string activeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                foreach (var library in libraries)
                {
                    string libraryPath = Path.Combine(activeFolder, library.ToLower());
                    if (File.Exists(libraryPath))
                    {
                        Assembly.LoadFrom(libraryPath);
                    }
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
