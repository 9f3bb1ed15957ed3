namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Brimerel.MIP.Platform.Common;
    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.UI.App.WpfUI.Common;
    using Brimerel.MIP.UI.App.WpfUI.Common.Commands;
    using Brimerel.MIP.UI.App.WpfUI.Common.Models;
    using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;

    /// <summary>
    /// Provides design-time data for the open session view.
    /// </summary>
    public class DesignTimeOpenSessionViewModel : IOpenSessionViewModel
    {
        #region Events

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (d, e) => { };
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignTimeOpenSessionViewModel"/> class. 
        /// </summary>
        public DesignTimeOpenSessionViewModel()
        {
            // Fixed theme name so the designer renders with a known theme.
            this.Theme = "Office2010Blue";

            // A new collection per instance, so separate designer views do not share entries.
            this.SessionDirs = new ObservableCollection<DirectoryData>();
            // One root entry with an empty parent id, so a tree built from ParentId shows a single
            // top-level node. Its Id is new for every instance, so it must not be looked up by a
            // fixed value.
            this.SessionDirs.Add(new DirectoryData(this) { Directory = "Root", Id = Guid.NewGuid(), ParentId = Guid.Empty, Name = string.Empty });
        }

        /// <summary>Gets or sets the session dirs.</summary>
        /// <remarks>Strings contain fully qualified path name to the sessions directories.</remarks>
        public ObservableCollection<DirectoryData> SessionDirs { get; set; }

        /// <summary>
        /// Gets the session action confirmation dialog.
        /// </summary>
        public SessionActionConfirmationDialogViewModel SessionActionConfirmationDialog
        {
            // Design-time data has no dialog. Bindings to this property and its members resolve to
            // nothing, so the dialog area stays empty in the designer.
            get { return null; }
        }

        /// <summary>
        /// Gets the download session action confirmation dialog.
        /// </summary>
        public DownloadSessionActionConfirmationDialogViewModel DownloadSessionActionConfirmationDialog
        {
            get { return null; }
        }

        /// <summary>
        ///     Gets or sets a flag whether the ViewModel is the currently active one.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        ///     Gets a flag indicating whether the ViewModel is in an error state.
        /// </summary>
        public bool HasError { get { return false; } }

        #region properties

        /// <summary>
        ///     Gets or sets a flag indicating whether this viewmodel is busy.
        /// </summary>
        public bool IsBusy
        {
            // These auto-properties never raise PropertyChanged, so a bound view does not see
            // later changes to them.
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether this viewmodel is recalculating.
        /// </summary>
        public bool IsRecalculating
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets a flag indicating whether this viewmodel is searching.
        /// </summary>
        public bool IsSearching
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets or sets the currently active theme.
        /// </summary>
        public string Theme
        {
            get; set;
        }

        /// <summary>
        ///     Gets a flag whether there are any items or sessions in the filtered tree.
        /// </summary>
        public bool HasFilteredItems
        {
            get;
            set;
        }

        /// <summary>
        ///     Gets the new folder command.
        /// </summary>
        public RelayCommand NewFolderCmd
        {
            // Never assigned in this class, so this and CloseCmd stay null.
            get;
            private set;
        }
        #endregion

        #region commands

        /// <summary>
        ///     Gets the open command.
        /// </summary>
        public RelayCommand OpenCommand
        {
            // All commands here return null, so controls bound to them get no command at design
            // time.
            get { return null; }
        }

        /// <summary>Gets the expand command.</summary>
        public RelayCommand ExpandCommand
        {
            get { return null; }
        }

        /// <summary>Gets the collapse command.</summary>
        public RelayCommand CloseCommand
        {
            get { return null; }
        }

        /// <summary>Gets the remove command.</summary>
        public RelayCommand RemoveCommand
        {
            get { return null; }
        }

        /// <summary>Gets the clear search command.</summary>
        public RelayCommand ClearSearchCommand
        {
            get { return null; }
        }

        /// <summary>
        /// gets the close command
        /// </summary>
        public RelayCommand CloseCmd { get;private set; }

        #endregion commands

        #region selected items

        /// <summary>
        ///     Gets or sets the selected session dirs.
        /// </summary>
        /// <value>
        ///     The selected session dirs.
        /// </value>
        public RangeHandlingObservableCollection<DirectoryData> SelectedSessionDirs
        {
            get
            {
                // Each read returns a new, empty collection, and the setter discards its value.
                // Items added to the returned collection are lost, and two reads never give the
                // same instance.
                return new RangeHandlingObservableCollection<DirectoryData>();
            }

            set
            {
            }
        }

        #endregion

        /// <summary>
        /// Delete all directories selected.
        /// </summary>
        /// <param name="folders">The folders to delete.</param>
        public void DeleteFolders(IEnumerable<DirectoryData> folders)
        {
        }

        /// <summary>
        /// Opens the sessions.
        /// </summary>
        /// <param name="sessions">The sessions.</param>
        public void OpenSessions(List<Session> sessions)
        {
        }

        #region method

        /// <summary>
        ///     Handles the activation tasks.
        /// </summary>
        public void ActivateViewModel()
        {
        }

        /// <summary>
        /// Activates the view model.
        /// </summary>
        /// <param name="session">The session.</param>
        public void ActivateViewModel(Session session)
        {
            // The session argument is ignored; this only delegates to the empty parameterless
            // overload.
            this.ActivateViewModel();
        }

        /// <summary>
        ///     Handles the leaving tasks.
        /// </summary>
        public void LeaveViewModel()
        {
        }

        /// <summary>
        ///     Cleans the up view model.
        /// </summary>
        public void CleanUpViewModel()
        {
        }

        /// <summary>
        /// Close action.
        /// </summary>
        public void Close()
        {
        }
        #endregion method
        
    }
}
