/*
 * Holds the state behind an import wizard, built on the open-session view model: the chosen import
 * path, the available and selected import items, a user message and whether the wizard may finish.
 * Most of these values are stored and read by property name through the base class's Get and Set.
 * Setting IsImporting to true also clears CanFinish. Close passes through CloseViewModel to the
 * base close.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.ObjectModel;

using Platform = Brimerel.MIP.Platform;
using WpfUI = Brimerel.MIP.UI.App.WpfUI;

namespace Brimerel.MIP.UI.SessionBrowserModule.Models
{
	public class ImportDataModel : UI.SessionBrowserModule.ViewModels.OpenSessionViewModel, WpfUI.Common.IWizardBusinessObject
	{
		private string _path;

		/// <summary>
		/// Only the other constructor creates the two collections, so after this one ImportSessions
		/// and SelectedSessions stay null.
		/// </summary>
		public ImportDataModel() : base(null, null, null, null, null, 0, null, false, null, null)
		{
			// Need default constructor to avoid blend issues!
		}

		public ImportDataModel
		(
			Action<bool> acceptAction, Platform.Domain.ISessionBrowserFacade facade,
			Platform.Domain.ISettingsFacade settingsFacade, 
			Action action, IEventAggregator aggregator, 
			Platform.Domain.ApplicationVersion appVersion,
			Platform.Domain.ILoginFacade loginFacade
		) : base(acceptAction, facade, settingsFacade, action, aggregator, appVersion, null, false, null, loginFacade)
		{
			this.ImportSessions = new ObservableCollection<MIP.Platform.Domain.ImportItem>();
			this.SelectedSessions = new ObservableCollection<MIP.Platform.Domain.ImportItem>();
		}

		public string ImportPath
		{
			get
			{
				return this._path;
			}
			set
			{
				this._path = value;
				this.OnPropertyChanged(() => this.ImportPath);
			}
		}

		public bool IsImporting
		{
			get
			{
				return this.Get<bool>("IsImporting");
			}
			set
			{
				// Starting an import disables finishing, but setting false leaves CanFinish
				// unchanged, so it must be re-enabled separately.
				if (value)
					this.CanFinish = false;
				
				this.Set<bool>(value, "IsImporting");
			}
		}

		public string UserMessage
		{
			get
			{
				return this.Get<string>("UserMessage");
			}
			set
			{
				this.Set<string>(value, "UserMessage");
			}
		}

		public ObservableCollection<Platform.Domain.ImportItem> ImportSessions { get; set; }
		public ObservableCollection<Platform.Domain.ImportItem> SelectedSessions { get; set; }

		public bool UpdateImportList
		{
			get;
			set;
		}

		public WpfUI.Common.Commands.RelayCommand BrowseCmd
		{
			get;
			set;
		}

		public bool CanFinish
		{
			get
			{
				return this.Get<bool>("CanFinish");
			}
			set
			{
				this.Set<bool>(value, "CanFinish");
			}
		}

		public void SessionSelectionChanged()
		{
		}

		public void Cancel()
		{
			// Nothing to do, just here to conform to IWizardBusinessObject!
		}

		/// <summary>
		/// The override adds nothing of its own and ends in the base implementation.
		/// </summary>
		public override void Close()
		{
			this.CloseViewModel();
		}

		private void CloseViewModel()
		{
			base.Close();
		}
	}
}
