/*
 * Holds the view model for the dimension window, with a unit list that defaults to Feet and two
 * scope flags. WholeModel starts false and ActiveView starts true. Create and remove each resolve
 * a service from the shared container, subscribe TaskFinished and run it with the current
 * settings, and TaskFinished shows a completion message.
 */
using Autofac;
using LorneDex.Common.Enums;
using LorneDex.Common.Interfaces;
using LorneDex.Windows.Helpers;
using System.Collections.Generic;
using System.Windows;

namespace LorneDex.Windows.ViewModels
{
	public class DimensionWindowModel : LorneDex.Common.ViewModels.ViewModelBase
	{
		public DimensionWindowModel()
		{
			this.Units = new List<UnitTypes>
			{
				UnitTypes.Feet,
				UnitTypes.Meter
			};
            // Feet is the default unit because it is the first list item.
            this.SelectedUnit = this.Units[0];
		}
		private bool _wholeModel;
		public bool WholeModel
		{
			get
			{
				return this._wholeModel;
			}
			set
			{
				this._wholeModel = value;
				this.OnPropertyChanged("WholeModel");
			}
		}

        private bool _activeView = true;
        public bool ActiveView
		{
			get
			{
				return this._activeView;
			}
			set
			{
				this._activeView = value;
				this.OnPropertyChanged("ActiveView");
			}
		}
		
		public List<UnitTypes> Units
		{
			get;
			set;
		}
		private UnitTypes _selectedUnit;
		public UnitTypes SelectedUnit
		{
			get
			{
				return this._selectedUnit;
			}
			set
			{
				this._selectedUnit = value;
				this.OnPropertyChanged("SelectedUnit");
			}
		}
		public Common.ViewModels.RelayCommand CreateCommand
		{
			get
			{
                return new Common.ViewModels.RelayCommand(this.OnCreateCommand);
			}
		}

		public Common.ViewModels.RelayCommand RemoveCommand
		{
			get
			{
                return new Common.ViewModels.RelayCommand(this.OnRemoveCommand);
			}
		}
		/// <summary>
		/// Passes the selected unit and the WholeModel flag, and attaches the handler before
		/// Execute so an immediate finish still shows the message.
		/// </summary>
		private void OnCreateCommand()
		{
            var dimension = ConstantMembers.IocContainer.Resolve<ICreateDimension>();
			dimension.TaskFinished += this.TaskFinished;
			dimension.Execute(this.SelectedUnit, this.WholeModel);
		}
		/// <summary>
		/// Removal takes only the WholeModel flag, not the unit.
		/// </summary>
		private void OnRemoveCommand()
		{
            var dimension = ConstantMembers.IocContainer.Resolve<IRemoveDimension>();
			dimension.TaskFinished += this.TaskFinished;
			dimension.Execute(this.WholeModel);
		}
		/// <summary>
		/// Shows the same message for every finished task, whatever its args.
		/// </summary>
		public void TaskFinished(ITaskArgs args)
		{
			MessageBox.Show("Command completed.", "LorneDex");
		}
	}
}
