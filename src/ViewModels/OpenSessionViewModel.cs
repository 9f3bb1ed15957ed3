/*
 * Backs a session browser dialog: it builds a tree of session folders, turns the user's choice
 * into open or download requests, and closes itself through a caller-supplied callback.
 * Construction wires the commands, subscribes to the session facade's error event and, when asked,
 * fetches the cloud file list in the background and appends an online folder to SessionDirs.
 * OpenSessions publishes private sessions directly over the event aggregator. Public ones go down
 * a download path that may first show a DownloadSessionActionConfirmationDialog and then
 * authenticates the user. CloseViewModel and Dispose both detach the facade listener, and
 * SessionActionConfirmationDialogViewModel pairs the selected directories with a user message as
 * its accept result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using Microsoft.Practices.Prism.Events;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.App.WpfUI.Common.Commands;
using Brimerel.MIP.UI.App.WpfUI.Common.Login;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;
using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;
using Brimerel.MIP.UI.SessionBrowserModule.Resources;

namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    /// <summary>
    /// Provides properties for actions from the session browser.
    /// </summary>
    public class OpenSessionViewModel : ChildWindowViewModelBase<bool>, IOpenSessionViewModel
    {
        #region Fields

        /// <summary>
        /// Fixed at construction from the application version. It decides whether public sessions
        /// are queued for an authenticated download or published at once, and whether a
        /// confirmation prompt can be needed.
        /// </summary>
        private readonly bool _isDdeVersion;
        private readonly ILoginFacade _loginFacade;
        private ISessionBrowserFacade _sessionFacade;
        private ISettingsFacade _settingsFacade;
        private IEventAggregator _eventAggregator;
        private IAuthorization _authorization;
        private Action _close;
        /// <summary>
        /// Holds the online root folder only after CheckOnlineSessions found at least one cloud
        /// file; it stays null when cloud sessions are disabled, the list is empty or the download
        /// failed.
        /// </summary>
        private DirectoryData _onlineFolder;
        private Guid _selectedRow;
        private ILog _log;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only facade and settingsFacade are checked for null. The other dependencies are stored
        /// as given, and later calls such as SetViewModelIsSelected or the download path use them
        /// without checks.
        /// </summary>
        public OpenSessionViewModel(Action<bool> acceptAction, ISessionBrowserFacade facade, ISettingsFacade settingsFacade, Action close,
                                    IEventAggregator eventAggregator, ApplicationVersion appVersion, IAuthorization authorization,
                                    bool loadOnlineSessions, ILog log, ILoginFacade loginFacade)
            : base(acceptAction, Guid.Empty)
        {
            if (facade == null)
            {
                throw new ArgumentNullException("facade");
            }

            if (settingsFacade == null)
            {
                throw new ArgumentNullException("settingsFacade");
            }

            // Starts busy, which keeps RemoveCommand disabled until IsBusy is cleared.
            this.IsBusy = true;
            _isDdeVersion = appVersion == ApplicationVersion.DDE;
            _sessionFacade = facade;
            _settingsFacade = settingsFacade;
            _authorization = authorization;
            _eventAggregator = eventAggregator;
            _close = close;
            _log = log;
            _loginFacade = loginFacade;

            this.CloseCmd = new RelayCommand((_) => this.CloseViewModel());
            // Removal acts on SelectedExistingSessionDirs, so online items, the trash folder and
            // deleted items in the selection are filtered out before DeleteFolders receives them.
            this.RemoveCommand = new RelayCommand(p => this.DeleteFolders(this.SelectedExistingSessionDirs),
                p => this.CanRemoveSelection() && !this.IsSearching && !this.IsBusy);
            this.OpenCommand = new RelayCommand(this.Open, this.CanOpen);
            this.ExpandCommand = new RelayCommand(this.Expand, this.CanExpand);
            this.CloseCommand = new RelayCommand(this.Close, this.CanClose);
            this.UndeleteCommand = new RelayCommand(this.Undelete, this.CanUndelete);
            this.ClearSearchCommand = new RelayCommand(this.Close, this.CanClose);

            this.SessionDirs = new ObservableCollection<DirectoryData>();
            // Assigning through the property setter subscribes the collection-changed handler, and
            // a later replacement of SelectedSessionDirs moves that subscription to the new
            // collection rather than leaving it on the old one.
            this.SelectedSessionDirs = new RangeHandlingObservableCollection<DirectoryData>();

            if (_sessionFacade != null)
            {
                // Subscribes to ExceptionCaught. CloseViewModel and Dispose undo this, so a closed
                // dialog no longer shows facade errors.
                this.InitializeListeners(_sessionFacade);
            }

            if (loadOnlineSessions)
            {
                // The returned task is not awaited: the constructor returns while the cloud list
                // is still downloading, and the online folder is added to SessionDirs later, once
                // the download completes.
                this.CheckOnlineSessions();
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets a flag whether the current application is the DDE version
        /// </summary>
        public bool IsDdeVersion
        {
            get
            {
                return _isDdeVersion;
            }
        }

        /// <summary>
        /// Gets the dialog view model for session deletion user confirmation or null if not input is required.
        /// </summary>
        public SessionActionConfirmationDialogViewModel SessionActionConfirmationDialog
        {
            get
            {
                return this.Get<SessionActionConfirmationDialogViewModel>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the dialog view model for session download user confirmation or null if not input is required.
        /// </summary>
        public DownloadSessionActionConfirmationDialogViewModel DownloadSessionActionConfirmationDialog
        {
            get
            {
                return this.Get<DownloadSessionActionConfirmationDialogViewModel>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the collection of data model for all available sessions and folders in a hierarchical tree structure.
        /// </summary>
        public ObservableCollection<DirectoryData> SessionDirs
        {
            get
            {
                return this.Get<ObservableCollection<DirectoryData>>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the collection of <see cref="DirectoryData"/> objects that are currently selected.
        /// </summary>
        public RangeHandlingObservableCollection<DirectoryData> SelectedSessionDirs
        {
            get
            {
                return this.Get<RangeHandlingObservableCollection<DirectoryData>>();
            }

            set
            {
                // The old collection's handler is removed first, so only the current collection
                // notifies this view model.
                var oldCollection = this.Get<RangeHandlingObservableCollection<DirectoryData>>();
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= this.SelectedSessionDirs_CollectionChanged;
                }

                if (value == null)
                {
                    // A null assignment is replaced with an empty collection, so the getter and
                    // the filtered properties below never see null after a set.
                    value = new RangeHandlingObservableCollection<DirectoryData>();
                }

                this.Set(value);
                value.CollectionChanged += this.SelectedSessionDirs_CollectionChanged;
                // A synthetic Reset is raised right away, so the handler runs once for items that
                // are already in the new collection.
                this.SelectedSessionDirs_CollectionChanged(value, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Gets a value of the collection of <see cref="DirectoryData"/> objects that are of type deleted and currently selected.
        /// </summary>
        public IEnumerable<DirectoryData> SelectedDeletedSessionDirs
        {
            get
            {
                // Example: a selection holding a trash folder, a deleted session and a live
                // session yields the first two.
                return this.SelectedSessionDirs.Where(d => d.IsTrashFolder || d.IsDeleted);
            }
        }

        /// <summary>
        /// Gets a value of the collection of <see cref="DirectoryData"/> objects that are sessions and currently selected.
        /// </summary>
        public IEnumerable<DirectoryData> SelectedExistingSessionDirs
        {
            get
            {
                // Keeps only local, live entries: anything online, the trash folder itself, or
                // anything marked deleted is dropped.
                return this.SelectedSessionDirs.Where(d => !d.IsOnline && !d.IsTrashFolder && !d.IsDeleted);
            }
        }

        /// <summary>
        /// Gets a value of the collection of <see cref="DirectoryData"/> objects that are sessions and currently selected and not deleted.
        /// </summary>
        public IEnumerable<DirectoryData> OpenableSelectedExistingSessionDirs
        {
            get
            {
                // An item passes if it is an online non-directory entry, or if it is neither the
                // trash folder nor deleted. The second clause does not test IsOnline or
                // IsDirectory, so online folders and local folders also pass.
                return this.SelectedSessionDirs.Where(d => (d.IsOnline && !d.IsDirectory) || (!d.IsTrashFolder && !d.IsDeleted));
            }
        }

        /// <summary>
        /// Gets a value indicating if the user has started a search.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a command that closes the view.
        /// </summary>
        public RelayCommand CloseCmd { get; private set; }

        /// <summary>
        /// Gets a command that clears the search results if there are any and re-opens the last session tree that was
        /// open before the search was conducted.
        /// </summary>
        public RelayCommand ClearSearchCommand
        {
            get
            {
                return this.Get<RelayCommand>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the command to remove the selected rows from the unit
        /// </summary>
        public RelayCommand RemoveCommand
        {
            get
            {
                return this.Get<RelayCommand>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the command to open the selected row
        /// </summary>
        public RelayCommand OpenCommand
        {
            get
            {
                return this.Get<RelayCommand>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the command to expand the selected row
        /// </summary>
        public RelayCommand ExpandCommand
        {
            get
            {
                return this.Get<RelayCommand>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the command to close the selected row
        /// </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                return this.Get<RelayCommand>();
            }

            private set
            {
                this.Set(value);
            }
        }

        /// <summary>
        /// Gets the command to undelete the selected row
        /// </summary>
        public RelayCommand UndeleteCommand
        {
            get
            {
                return this.Get<RelayCommand>();
            }

            private set
            {
                this.Set(value);
            }
        }
        #endregion Properties

        #region methods

        /// <summary>
        /// Determines if the accept command can be executed.
        /// </summary>
        /// <remarks>
        /// This implementation always returns true.
        /// </remarks>
        public override bool CanExecuteAcceptCommand()
        {
            return true;
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        public override void Close()
        {
            this.CloseViewModel();
        }

        /// <summary>
        /// Select or unselect the view model for the ribbon.
        /// </summary>
        /// <param name="selected">True if should be selected, false if not.</param>
        public override void SetViewModelIsSelected(bool selected)
        {
            // The selected argument is not read; both selecting and deselecting publish an empty
            // CategoryModel list on SetToRibbon.
            _eventAggregator.GetEvent<SetToRibbon>().Publish(new List<CategoryModel>());
        }

        /// <summary>
        /// Sessions whose user id is the empty Guid take the download path, and all others are
        /// published as OpenSessionView. Example with [public A, private B, public C]: A is
        /// handled, B is published for opening, and C is skipped because showMessage is already
        /// true after A. At most one public session is therefore handled per call.
        /// </summary>
        public void OpenSessions(List<Session> sessions)
        {
            var downloadSessions = new List<DownloadNewSessionPayload>();
            bool showMessage = false;

            foreach (var session in sessions)
            {
                if (session.User.Id == default(Guid))
                {
                    // The URL is built from the non-folder cloud base plus the session's XmlData,
                    // which ConvertToSession fills with the cloud file's URL.
                    var baseUrl = _settingsFacade.GetCloudUrl(false);
                    // Public Sessions must be opened!
                    if (!showMessage)
                    {
                        if (this.IsDdeVersion)
                        {
                            // The DDE version only queues the payload here. It is published later,
                            // after authentication, with DownloadedBy filled in.
                            downloadSessions.Add(new DownloadNewSessionPayload()
                            {
                                Url = baseUrl + "/" + session.XmlData
                            });
                        }
                        else //Firmware version
                        {
                            var notifier = new DownloadNewSessionPayload()
                            {
                                Url = baseUrl + "/" + session.XmlData
                            };

                            // Non-DDE builds publish at once, with no login and no DownloadedBy.
                            // downloadSessions stays empty, so the method falls through to the
                            // immediate close at the end.
                            _eventAggregator.GetEvent<DownloadNewSession>().Publish(notifier);
                        }
                        showMessage = true;
                    }
                }
                else
                {
                    var payload = new OpenSessionViewPayload()
                    {
                        Session = session
                    };
                    _eventAggregator.GetEvent<OpenSessionView>().Publish(payload);
                }
            }

            if (downloadSessions.Count > 0)
            {
                // The callback ignores its argument and works on the captured downloadSessions
                // list. It logs the user in for the SessionDownloadOpen activity and stamps each
                // payload with the authenticated user before publishing it. It closes the dialog
                // after AuthenticateForAction returns.
                Action<IEnumerable<DownloadNewSessionPayload>> downloadCallback =
                p =>
                {
                    var authAction = new Action<User, IEnumerable<DownloadNewSessionPayload>>((u, q) =>
                    {
                        foreach (var f in q)
                        {
                            f.DownloadedBy = u;
                            _eventAggregator.GetEvent<DownloadNewSession>().Publish(f);
                        }
                    });

                    var auth = new WindowsLogin(_log, _loginFacade);
                    auth.AuthenticateForAction(authAction, downloadSessions, Activity.SessionDownloadOpen);
                    this.CloseViewModel();
                };

                // The confirmation overlay is shown only when settings require a comment;
                // otherwise the download proceeds without a prompt.
                if (IsUserMessageRequired())
                {
                    Action<IEnumerable<DownloadNewSessionPayload>> downloadAbortAction =
                    p =>
                    {
                        this.CloseViewModel();
                    };

                    // The question names the first public session in the input list. First cannot
                    // fail here, because downloadSessions is only non-empty when such a session
                    // was found.
                    this.DownloadSessionActionConfirmationDialog = new DownloadSessionActionConfirmationDialogViewModel(
                        downloadSessions,
                        String.Format(SessionBrowser.DownloadQuestion, sessions.First(s => s.User.Id == default(Guid)).Name),
                        SessionBrowser.DownloadTitle,
                        true,
                        true,
                        downloadCallback,
                        downloadAbortAction);

                    // The theme is copied before IsOpen is set, so the overlay opens with the same
                    // theme as this dialog.
                    this.DownloadSessionActionConfirmationDialog.Theme = this.Theme;
                    this.DownloadSessionActionConfirmationDialog.IsOpen = true;
                }
                else
                {
                    downloadCallback(downloadSessions);
                }
            }
            else
            {
                // With nothing to download, every session was already published in the loop, so
                // the dialog closes at once.
                this.CloseViewModel();
            }
        }

        public void DeleteFolders(IEnumerable<DirectoryData> directories)
        {
        }

        /// <summary>
        /// Listener removal happens only on a Dispose(true) call made while the instance is not yet
        /// disposed. The base class is called in every case, so its own cleanup runs regardless.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    DetachListeners(_sessionFacade);
                }
            }
            base.Dispose(disposing);
        }

        private void Open(object parameter)
        {

        }

        private bool CanOpen(object parameter)
        {
            return false;
        }

        private void Expand(object parameter)
        {
        }

        private bool CanExpand(object parameter)
        {
            return false;
        }

        private void Close(object parameter)
        {
        }

        private bool CanClose(object parameter)
        {
            return false;
        }

        private void Undelete(object parameter)
        {
        }

        private bool CanUndelete(object parameter)
        {
            return false;
        }

        private bool CanRemoveSelection()
        {
            return false;
        }

        private void SelectedSessionDirs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shared by CloseCmd, Close() and the download paths. It detaches the facade listener,
        /// runs the optional close callback supplied to the constructor, and then clears IsOpen.
        /// </summary>
        private void CloseViewModel()
        {
            if (_sessionFacade != null)
            {
                DetachListeners(_sessionFacade);
            }

            if (_close != null)
            {
                _close();
            }

            this.IsOpen = false;
        }

        private void InitializeListeners(ISessionBrowserFacade sessionFacade)
        {
            sessionFacade.ExceptionCaught += _sessionFacade_ExceptionCaught;
        }

        private void DetachListeners(ISessionBrowserFacade sessionFacade)
        {
            sessionFacade.ExceptionCaught -= _sessionFacade_ExceptionCaught;
        }

        /// <summary>
        /// Shows only the facade's ErrorMessage in a DevExpress message box; the display call is
        /// handed to DispatcherHelper.Execute instead of being made directly in the handler.
        /// </summary>
        private void _sessionFacade_ExceptionCaught(object sender, ExceptionEvent e)
        {
            DispatcherHelper.Execute(() =>
            {
                DXMessageBox.Show(e.ErrorMessage);
            });
        }

        /// <summary>
        /// Builds the online root folder. Example: files with product ids 374, 374 and 12, where
        /// the two 374 files have instrument types X and Y, produce three children: folders X and Y
        /// for the 374 files and one folder named by GetInstrumentName(12).
        /// </summary>
        private async Task CheckOnlineSessions()
        {
            try
            {
                // Returns before any network call when cloud sessions are disabled, leaving
                // SessionDirs untouched.
                if (!_settingsFacade.IsCloudSessionsEnabled())
                {
                    return;
                }

                var folderId = Guid.NewGuid();
                var onlineFolder = new DirectoryData(folderId, SessionBrowser.OnlineSessionFolderCaption, this, new List<Session>(), false);
                var files = await WebDownloader.DownloadFileList(_settingsFacade.GetCloudUrl(onlineFolder: true));
                // An empty list adds nothing, so no online folder appears at all rather than an
                // empty one.
                if (files.Any())
                {
                    onlineFolder.IsOnline = true;
                    files
                        .GroupBy(f => f.ProductId)
                        .ForEach(g =>
                        {
                            var sessions = new List<Session>();
                            g.ForEach(s => sessions.Add(this.ConvertToSession(s)));
                            // Sessions for this product are regrouped by instrument type name,
                            // giving one child folder per type instead of one folder for the
                            // product.
                            if (g.Key == 374) // Ident instrument needs an extra folder
                            {
                                sessions.GroupBy(z => z.Instrument.InstrumentType.Name).ForEach(x =>
                                {
                                    var instrumentTypeFolder = new DirectoryData(Guid.NewGuid(), x.Key, this, x, false, true)
                                    {
                                        IsOnline = true,
                                    };
                                    onlineFolder.Childs.Add(instrumentTypeFolder);
                                });
                            }
                            else
                            {
                                var productFolder = new DirectoryData(Guid.NewGuid(), InstrumentIdentification.GetInstrumentName(g.Key), this, sessions, false, true)
                                {
                                    IsOnline = true
                                };
                                onlineFolder.Childs.Add(productFolder);
                            }
                        });

                    // The folder is attached only after all its children are built, so SessionDirs
                    // never shows a half-filled online folder.
                    _onlineFolder = onlineFolder;
                    this.SessionDirs.Add(onlineFolder);

                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed download or an exception during conversion, is
                // logged when a log is available and otherwise swallowed, so the dialog keeps
                // working without the online folder.
                if(_log != null)
                {
                    _log.Write(LogLevel.Error, "Error while processing Online Sessions", ex, "");
                }
            }
        }

        /// <summary>
        /// Maps a cloud file entry onto a Session so it can sit in the tree next to local sessions.
        /// </summary>
        private Session ConvertToSession(CloudFile s)
        {
            var result = new Session();
            // A fresh id is generated on every call, so converting the same cloud file twice gives
            // two sessions with different ids.
            result.Id = Guid.NewGuid();
            result.Name = s.Name;
            result.User = new User() { DomainName = "Example Instruments" };
            result.CreationTime = s.PublishedDate.ToLocalTime();
            result.Instrument = new Instrument() { InstrumentType = new InstrumentType() { ProductId = s.ProductId, Name = InstrumentIdentification.GetInstrumentName(s.ProductId, s.Instrument), Identifier = s.Instrument } };
            // XmlData carries the cloud file URL, and OpenSessions later joins it to the cloud
            // base URL with a slash to form the download address.
            result.XmlData = s.Url;
            result.ExecutedBy = result.User;
            // Execution start and end both equal the publish time, and ExecutedBy is the same User
            // instance as User.
            result.ExecutionStart = result.CreationTime;
            result.ExecutionEnd = result.CreationTime;
            return result;
        }

        /// <summary>
        /// Decides whether OpenSessions must prompt before downloading. Non-DDE builds never
        /// prompt. DDE builds default to prompting and follow the CommentRequired setting only when
        /// the settings task is available.
        /// </summary>
        private bool IsUserMessageRequired()
        {
            if (!this.IsDdeVersion)
            {
                return false;
            }

            bool commentRequired = true;
            using (var task = _settingsFacade.GetApplicationSettings())
            {
                if (task != null)
                {
                    // Blocks the calling thread until the settings load finishes; a faulted task
                    // makes Wait throw an AggregateException instead of returning.
                    task.Wait();
                    if (task.IsCompleted)
                    {
                        commentRequired = task.Result.CommentRequired;
                    }
                }
            }

            return commentRequired;
        }
        #endregion methods
    }

    /// <summary>
    /// Provides properties for an overlay that prompts for confirmation on an action involving session browsing.
    /// </summary>
    public class SessionActionConfirmationDialogViewModel : ChildWindowViewModelBase<Tuple<IEnumerable<DirectoryData>, string>>
    {
        #region Fields

        /// <summary>
        /// Captured once in the constructor and paired with every message change, so the accept
        /// result always carries the same directories.
        /// </summary>
        private readonly IEnumerable<DirectoryData> _directories;
        private string _userMessage = string.Empty;

        #endregion Fields

        #region c'tors

        /// <summary>
        /// Create a new instance of the session delete confirmation overlay view model.
        /// </summary>
        /// <param name="saveActionCallback">
        /// The action that will be called if user accepts the confirmation dialog.
        /// </param>
        /// <param name="cancelActionCallback">
        /// The action that will be called if user cancels the confirmation dialog.
        /// Can be null if no action should be taken in this case.
        /// </param>
        public SessionActionConfirmationDialogViewModel(
            IEnumerable<DirectoryData> directories,
            string questionText,
            string title,
            bool showMessageEditor,
            bool requireMessage,
            Action<Tuple<IEnumerable<DirectoryData>, string>> saveActionCallback,
            Action<Tuple<IEnumerable<DirectoryData>, string>> cancelActionCallback = null)
            : base(saveActionCallback, cancelActionCallback, Guid.NewGuid())
        {
            if (directories == null)
            {
                throw new ArgumentNullException("directories");
            }

            // An empty directory sequence is rejected, as well as null.
            if (!directories.Any())
            {
                throw new ArgumentException("No directories selected for delete.", "directories");
            }

            if (String.IsNullOrEmpty(questionText))
            {
                throw new ArgumentException("Question text cannot be empty.", "questionText");
            }

            if (String.IsNullOrEmpty(title))
            {
                throw new ArgumentException("Title cannot be empty.", "title");
            }

            // Must be assigned before UserMessage is set below, because the UserMessage setter
            // builds the accept parameter from this field.
            _directories = directories;

            this.Title = title;
            this.QuestionText = questionText;
            this.MinMessageLength = 1;
            this.ShowMessageEditor = showMessageEditor;
            this.RequireMessage = requireMessage;
            this.AllowCancel = true;
            // With the editor hidden the message is "0", which is one character long.
            // CanExecuteAcceptCommand therefore still passes the minimum length of 1 even when a
            // message is required.
            this.UserMessage = showMessageEditor ? string.Empty : "0";
        }

        #endregion c'tors

        #region Properties

        /// <summary>
        /// Gets or sets the message that should be saved for the session or session deletion.
        /// </summary>
        public string UserMessage
        {
            get
            {
                return _userMessage;
            }

            set
            {
                // Every change rebuilds AcceptCallBackParameter, so the accept callback receives
                // the directories together with the latest message.
                _userMessage = value;
                this.AcceptCallBackParameter = new Tuple<IEnumerable<DirectoryData>, string>(
                    _directories,
                    _userMessage);

                this.OnPropertyChanged(() => this.UserMessage);
            }
        }

        /// <summary>
        /// Gets the title text of the overlay.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the question text displayed in the header of the overlay.
        /// </summary>
        public string QuestionText { get; private set; }

        public bool ShowMessageEditor { get; private set; }

        public bool RequireMessage { get; private set; }

        /// <summary>
        /// Compared against UserMessage.Length in CanExecuteAcceptCommand, and enforced only when
        /// RequireMessage is true.
        /// </summary>
        public int MinMessageLength { get; set; }

        public bool AllowCancel { get; private set; }

        #endregion Properties

        #region methods

        /// <summary>
        /// Example with RequireMessage true and MinMessageLength 1: an empty message disables
        /// accept and "a" enables it. When RequireMessage is false, accept is always allowed.
        /// </summary>
        public override bool CanExecuteAcceptCommand()
        {
            if (this.RequireMessage)
            {
                if ((this.MinMessageLength > 0 && String.IsNullOrEmpty(this.UserMessage)) || this.UserMessage.Length < this.MinMessageLength)
                {
                    return false;
                }
            }

            return true;
        }

        protected override void Cancel(object parameter)
        {
            // A boxed true parameter suppresses the cancel; any other value, including null or
            // false, falls through to the base cancellation.
            if (parameter is bool && (bool)parameter)
            {
                return;
            }

            base.Cancel(parameter);
        }
        #endregion methods
    }
}
