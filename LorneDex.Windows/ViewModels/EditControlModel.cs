/*
 * Extends CreateControlModel for editing existing items inside a host window. Each time the window
 * is activated while no edit is running, it asks ISelectionInfo for the current selection. It then
 * copies the matching pattern, size, height and rotation into the inherited properties. The edit
 * command sets IsControlEnabled to false until the edit task finishes, which also stops those
 * selection reads. When the window closes, it sends a synthetic key press.
 */
using Autofac;
using LorneDex.Common.Interfaces;
using LorneDex.Windows.Helpers;
using System;
using System.Linq;
using System.Windows;

namespace LorneDex.Windows.ViewModels
{
	public class EditControlModel : CreateControlModel
	{
        private readonly Window _modelWindow;
		/// <summary>
		/// The base constructor runs first, so the patterns and default selection exist before any
		/// window event can fire.
		/// </summary>
		public EditControlModel(Window parentWindow)
		{
            _modelWindow = parentWindow;
            _modelWindow.Activated += _modelWindow_Activated;
            _modelWindow.Closed += _modelWindow_Closed;
		}
        /// <summary>
        /// Sends a key-down and then, with flag 2, a key-up for virtual-key code 0x1b to whichever
        /// window has input focus.
        /// </summary>
        private void _modelWindow_Closed(object sender, EventArgs e)
        {
            WindowHelper.keybd_event(0x1b, 0, 0, 0);
            WindowHelper.keybd_event(0x1b, 0, 2, 0);
        }

        private bool _isControlEnabled=true;
        public bool IsControlEnabled
		{
			get
			{
				return _isControlEnabled;
			}
			set
			{
				_isControlEnabled = value;
				OnPropertyChanged("IsControlEnabled");
			}
		}

        private void _modelWindow_Activated(object sender, System.EventArgs e)
        {
            if (IsControlEnabled)
            {
                ReadSelection();
            }
        }
		public Common.ViewModels.RelayCommand EditCommand
		{
			get
			{
				return new Common.ViewModels.RelayCommand(OnEditCommand);
			}
		}

        /// <summary>
        /// Any error from resolving or running the selection service is shown in a message box, so
        /// window activation never throws.
        /// </summary>
        private void ReadSelection()
        {
            try
            {
                var selectionInfo = ConstantMembers.IocContainer.Resolve<ISelectionInfo>();
                selectionInfo.TaskFinished += TaskFinished;
                selectionInfo.Execute(Patterns.Cast<IPattern>().ToList());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "LorneDex");
            }
        }
        /// <summary>
        /// Sets the pattern before the size, because the pattern setter resets the size to the
        /// pattern's first entry. The service must return Models.Pattern and Models.SizeInfo
        /// instances, or the casts fail.
        /// </summary>
        private void TaskFinished(ITaskArgs args)
        {
            if (args != null)
            {
                var ret = args as ISelectionInfo;
                if (ret != null && ret.SelectedPattern != null)
                {
                    SelectedPattern = (Models.Pattern)ret.SelectedPattern;
                    SelectedSize = (Models.SizeInfo)ret.SelectedSize;
                    RefHeight = ret.RefHeight;
                    RotationAngle = ret.RotationAngle;
                }
            }
        }

		/// <summary>
		/// Turns off the control and the activation reads until TaskFinishedOnEdit runs, then hands
		/// the edit service the current selection and all the patterns.
		/// </summary>
		private void OnEditCommand()
		{
            this.IsControlEnabled = false;
            var editModel=ConstantMembers.IocContainer.Resolve<IEditModel>();

			editModel.TaskFinished += TaskFinishedOnEdit;
            editModel.Patterns = Patterns.Cast<IPattern>().ToList();
			editModel.Execute(SelectedPattern, SelectedSize, RefHeight, RotationAngle);
		}

        /// <summary>
        /// Re-enables the control, so the next activation reads the selection again.
        /// </summary>
        private void TaskFinishedOnEdit(ITaskArgs args)
        {
            this.IsControlEnabled = true;
        }
    }
}
