using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autofac;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;
using LorneDex.Tools.Models;
using LorneDex.Tools.UI;
using LorneDex.Windows.Helpers;
using LorneDex.Windows.UI;

namespace LorneDex.Tools.Commands
{
    /// <summary>
    /// Sets up the pane, the task models and the event handler once at startup; as the Show
    /// Panel button it shows the pane.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class RegisterCommand : IExternalCommand
    {
        public static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("8F3C2E51-6A0B-4D7E-9C14-2B5A7E0D1F63"));

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            commandData.Application.GetDockablePane(PaneId).Show();
            return Result.Succeeded;
        }

        public void Execute(UIApplication application)
        {
            MainPage mainPage = new MainPage(application);
            mainPage.mainGrid.Children.Add(new BmaControl());
            application.RegisterDockablePane(PaneId, "LorneDex", mainPage);

            // The view models resolve each task model through this container.
            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterType<CreateModel>().As<ICreateModel>();
            builder.RegisterType<EditModel>().As<IEditModel>();
            builder.RegisterType<ToggleBeam>().As<IToggleBeam>();
            builder.RegisterType<SelectionInfo>().As<ISelectionInfo>();
            builder.RegisterType<CreateDimension>().As<ICreateDimension>();
            builder.RegisterType<RemoveDimension>().As<IRemoveDimension>();
            ConstantMembers.IocContainer = builder.Build();

            ExternalEventHandler.HandlerInstance = new ExternalEventHandler();
        }
    }
}
