/*
 * Declares the contract for a view model that browses session directories and opens sessions. It
 * joins the base view model, property-change notification and the directory data contract, and
 * adds two confirmation dialog view models, commands for the view to bind, a search flag, and
 * methods to delete folders or open sessions.
 */
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;
using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    public interface IOpenSessionViewModel : IViewModelBase, INotifyPropertyChanged, IDirectoryDataViewModel
    {
        SessionActionConfirmationDialogViewModel SessionActionConfirmationDialog { get; }
        DownloadSessionActionConfirmationDialogViewModel DownloadSessionActionConfirmationDialog { get; }

        /// <summary>
        /// Settable, so callers can replace the whole collection instance as well as change its
        /// items.
        /// </summary>
        RangeHandlingObservableCollection<DirectoryData> SelectedSessionDirs { get; set; }

        App.WpfUI.Common.Commands.RelayCommand OpenCommand { get; }

        App.WpfUI.Common.Commands.RelayCommand ExpandCommand { get; }

        App.WpfUI.Common.Commands.RelayCommand CloseCommand { get; }

        App.WpfUI.Common.Commands.RelayCommand RemoveCommand { get; }

        App.WpfUI.Common.Commands.RelayCommand ClearSearchCommand { get; }

        bool IsSearching { get; }

        void DeleteFolders(IEnumerable<DirectoryData> folders);

        void OpenSessions(List<Session> sessions);
    }
}
