using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Brimerel.MIP.UI.SessionBrowserModule.Views
{
	public partial class ImportDataWizardView : System.Windows.Controls.UserControl, INotifyPropertyChanged
	{
		public ImportDataWizardView()
		{
			InitializeComponent();

			// If DataContext has not been set yet, hook into Loaded in order to set it.
			this.Loaded += this.OnLoaded;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// If DataContext was already set, return, no need to execute the remainder of this method.
			this.Loaded -= this.OnLoaded;
			// Loaded is detached first, so this path adds the wizard view at most once.
			if (this.DataContext != null)
			{
				AddHostChildren();
				return;
			}

			// Hook into DataContextChanged so that all required are generated once DataContext is changed.
			this.DataContextChanged += this.OnDataContextChanged;
		}

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			if (this.DataContext != null)
			{
				// Detached on the first non-null DataContext so only one WizardView is added to
				// the host.
				this.DataContextChanged -= this.OnDataContextChanged;

				AddHostChildren();
			}
		}

		private void AddHostChildren()
		{
			ViewModels.ImportDataWizardViewModel importDataWizardVM = this.DataContext as ViewModels.ImportDataWizardViewModel;
			// A DataContext of another type adds nothing, and since both handlers are already
			// detached, later changes do not retry.
			if (importDataWizardVM == null) return;

			UI.App.WpfUI.Common.WizardView wizardView = new UI.App.WpfUI.Common.WizardView()
			{
				DataContext = importDataWizardVM.WizardVM
			};
			wizardHost.Children.Add(wizardView);
		}

		/// <summary>
		/// async void: an exception from Finish is raised on the dispatcher, not returned to a
		/// caller.
		/// </summary>
		private async void FinishClick(object sender, RoutedEventArgs e)
		{
			// Requires AddHostChildren to have added the wizard view; an empty host throws here.
			var wizardView = (FrameworkElement)wizardHost.Children[0];
			// Null when the wizard's DataContext is not a WizardViewModel<ImportDataModel>; Finish
			// still receives it.
			var businessObject = (wizardView.DataContext as UI.App.WpfUI.Common.WizardViewModel<Models.ImportDataModel>)?.BusinessObject;
			var viewModel = this.DataContext as ViewModels.ImportDataWizardViewModel;
			if (viewModel != null)
			{
				await viewModel.Finish(businessObject);
			}
		}
	}
}
