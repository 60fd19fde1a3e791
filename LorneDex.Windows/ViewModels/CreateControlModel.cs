/*
 * Holds the view model behind the create control. It loads the patterns from BmaFactory, picks the
 * first pattern, its first size and that size's RefHeight, and defaults the unit to Feet. The
 * create and toggle commands resolve a task service from ConstantMembers.IocContainer. They set
 * IsEnabled to false, subscribe TaskFinished and start the task. TaskFinished sets IsEnabled back
 * to true, so the UI stays disabled until the task reports back. EditControlModel builds on this
 * state.
 */
using Autofac;
using LorneDex.Common.Enums;
using LorneDex.Common.Interfaces;
using LorneDex.Windows.Factory;
using LorneDex.Windows.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Windows.ViewModels
{
	public class CreateControlModel : Common.ViewModels.ViewModelBase
	{
		public CreateControlModel()
		{
			this.Patterns = BmaFactory.GetPatterns();
			// With no patterns, nothing is selected and RefHeight stays 0.
			if (this.Patterns.Count > 0)
			{
				this.SelectedPattern = this.Patterns[0];
                // Setting SelectedPattern first also selects its first size, so that pattern must
                // have at least one size.
                this.RefHeight = this.SelectedPattern.Sizes[0].RefHeight;
			}
			this.Units = new List<UnitTypes>
			{
				UnitTypes.Feet,
				UnitTypes.Meter
			};
            // Feet is the default unit, because it is the first list item.
            this.SelectedUnit = this.Units[0];
		}

		public List<Models.Pattern> Patterns
		{
			get;
			set;
		}
		public List<LorneDex.Common.Enums.UnitTypes> Units
		{
			get;
			set;
		}
		private Models.Pattern _selectedPattern;
		public Models.Pattern SelectedPattern
		{
			get
			{
				return this._selectedPattern;
			}
			set
			{
				this._selectedPattern = value;
                // Each pattern change resets the size to the pattern's first entry, so code that
                // wants another size must set SelectedSize after SelectedPattern. The value must
                // be non-null, have at least one size, and hold a Models.SizeInfo in that first
                // slot.
                this.SelectedSize = (Models.SizeInfo)this._selectedPattern.Sizes[0];
				this.OnPropertyChanged("SelectedPattern");
			}
		}
        private Models.SizeInfo _selectedSize;
		public Models.SizeInfo SelectedSize
		{
			get
			{
				return this._selectedSize;
			}
			set
			{
				this._selectedSize = value;
				this.OnPropertyChanged("SelectedSize");
			}
		}

        private LorneDex.Common.Enums.UnitTypes _selectedUnit;
        public LorneDex.Common.Enums.UnitTypes SelectedUnit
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
        private bool _isEnabled = true;
        public bool IsEnabled
		{
			get
			{
				return this._isEnabled;
			}
			set
			{
				this._isEnabled = value;
				this.OnPropertyChanged("IsEnabled");
			}
		}
		private int _refHeight;
		public int RefHeight
		{
			get
			{
				return this._refHeight;
			}
			set
			{
				this._refHeight = value;
				this.OnPropertyChanged("RefHeight");
			}
		}
		private int _rotationAngle;
		public int RotationAngle
		{
			get
			{
				return this._rotationAngle;
			}
			set
			{
				this._rotationAngle = value;
				this.OnPropertyChanged("RotationAngle");
			}
		}

		public Common.ViewModels.RelayCommand CreateCommand
		{
			get
			{
                // Each read of this property builds a new RelayCommand around OnCreateCommand.
                return new Common.ViewModels.RelayCommand(this.OnCreateCommand);
			}
		}
		public Common.ViewModels.RelayCommand ToggleCommand
		{
			get
			{
                return new Common.ViewModels.RelayCommand(this.OnToggleCommand);
			}
		}
		/// <summary>
		/// The handler is attached before Execute, so a task that finishes at once still re-enables
		/// the UI.
		/// </summary>
		private void OnCreateCommand()
		{
			this.IsEnabled = false;
			// The service comes from the shared container, which must be built before this command
			// runs.
			ICreateModel createModel = ConstantMembers.IocContainer.Resolve<ICreateModel>();
			createModel.TaskFinished += this.TaskFinished;
			createModel.Execute(this.SelectedPattern, this.SelectedSize, this.RefHeight, this.RotationAngle);
		}
		/// <summary>
		/// Hands the toggle service every loaded pattern as IPattern, then waits for TaskFinished
		/// to re-enable the UI.
		/// </summary>
		private void OnToggleCommand()
		{
			IsEnabled = false;
			var toggleBeam = ConstantMembers.IocContainer.Resolve<IToggleBeam>();
			toggleBeam.Patterns = Patterns.Cast<IPattern>().ToList();
			toggleBeam.TaskFinished += this.TaskFinished;
			toggleBeam.Toggle();
		}
		/// <summary>
		/// Re-enables the UI whatever the task reports, args included.
		/// </summary>
		private void TaskFinished(ITaskArgs args)
		{
			this.IsEnabled = true;
		}
	}
}
