/*
 * Drives a window that lists session files published to a cloud library, keeps a stored list of
 * search strings, and opens a chosen cloud session by publishing a download request. The
 * constructor starts two background tasks: one seeds or loads the search strings through the
 * session facade, the other fetches the cloud file list, wraps each file in a CloudSession and
 * sets the count and loading flags. CloudSession turns a CloudFile into a domain Session and keeps
 * the file URL in XmlData, which OpenSession joins to the cloud base URL. In DDE mode the request
 * may pass through a confirmation dialog that writes the user's message into each payload, then
 * through Windows login, before it is published; otherwise it is published at once. Closing
 * detaches the facade's exception listener.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using DevExpress.Xpf.Core;

using Microsoft.Practices.Prism.Events;

using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.App.WpfUI.Common.Commands;
using Brimerel.MIP.UI.App.WpfUI.Common.Login;
using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;
using Brimerel.MIP.UI.SessionBrowserModule.Resources;

#endregion

namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    public class CloudLibraryViewModel : ChildWindowViewModelBase<bool>
    {
        #region Fields

        /// <summary>
        /// Fixed at construction from the application version; it picks between the direct-publish
        /// path and the confirm-and-login path in OpenSession and IsUserMessageRequired.
        /// </summary>
        private readonly bool _isDdeVersion;

        private readonly ILoginFacade _loginFacade;

        private ISessionBrowserFacade _sessionFacade;
        private ISettingsFacade _settingsFacade;
        private IEventAggregator _eventAggregator;
        private Action _close;
        private ILog _log;
        /// <summary>
        /// Completes only once SearchStrings holds the loaded list; AddCloudSearchString waits on
        /// it so that an added entry goes into the loaded list and not into a collection the load
        /// then replaces.
        /// </summary>
        private Task _searchStringsLoad;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// facade and settingsFacade are required and throw ArgumentNullException when null;
        /// eventAggregator, log and loginFacade are stored unchecked, and close may be null because
        /// CloseViewModel tests it. The cast on null picks the base constructor overload that takes
        /// an Action&lt;bool&gt;.
        /// </summary>
        public CloudLibraryViewModel(ISessionBrowserFacade facade, ISettingsFacade settingsFacade, Action close, IEventAggregator eventAggregator, ApplicationVersion appVersion, ILog log, ILoginFacade loginFacade)
            : base((Action<bool>)null, Guid.Empty)
        {
            if (facade == null)
            {
                throw new ArgumentNullException("facade");
            }

            if (settingsFacade == null)
            {
                throw new ArgumentNullException("settingsFacade");
            }

            IsBusy = true;
            _isDdeVersion = (appVersion == ApplicationVersion.DDE);
            _sessionFacade = facade;
            _settingsFacade = settingsFacade;
            _eventAggregator = eventAggregator;
            _close = close;
            _log = log;
            _loginFacade = loginFacade;

            CloseCmd = new RelayCommand(o =>
                {
                    CloseViewModel();
                });

            // The command ignores its parameter and opens whatever row SelectedCloudSession holds
            // when it is invoked.
            OpenCommand = new RelayCommand(o => OpenSession(this.SelectedCloudSession.Session));

            // StartNew with an async lambda returns a Task<Task>; Unwrap gives a task that
            // finishes only after the inner awaits, which is what _searchStringsLoad has to
            // represent.
            _searchStringsLoad = Task.Factory.StartNew(async () =>
            {
                //Get predefined cloud search strings if not set
                SearchStrings = new ObservableCollection<string>();
                bool isPredefinedCloudSearchStringsSet = await _sessionFacade.GetIsPredefinedCloudSearchStringsSet();
                // When the flag isn't set, the built-in list is stored through the facade and the
                // flag is set, so later loads read the stored list, including user additions and
                // removals, instead of seeding again.
                if (!isPredefinedCloudSearchStringsSet)
                {
                    List<string> predefinedCloudSearchStrings = new List<string>()
                                                                {
                                                                    "Varioskan LUX",
                                                                    "Multiskan Sky",
                                                                    "Fluoroskan",
                                                                    "Luminoskan",
                                                                    "Multiskan FC",
                                                                    "Photometry",
                                                                    "Fluorescence",
                                                                    "Luminescence",
                                                                    "Alpha",
                                                                    "96",
                                                                    "384",
                                                                    "µDrop",
                                                                    "Kinetic",
                                                                    "Spectrum",
                                                                    "Multiplex",
                                                                    "ED50",
                                                                    "Protein",
                                                                    "DNA",
                                                                    "RNA",
                                                                };

                    _sessionFacade.SetCloudSearchStrings(predefinedCloudSearchStrings);
                    _sessionFacade.SetIsPredefinedCloudSearchStringsSet(true);
                    SearchStrings = predefinedCloudSearchStrings.ToObservable();
                }
                else
                {
                    // The stored list replaces the empty collection assigned at the start of this
                    // task.
                    SearchStrings = (await _sessionFacade.GetCloudSearchStrings()).ToObservable();
                }
            }).Unwrap();

            if (_sessionFacade != null)
            {
                InitializeListeners(_sessionFacade);
            }

            // IsLoading stays true until CheckOnlineSessions clears it, which it does on early
            // return, success and caught failure alike.
            this.IsLoading = true;
            // The returned task isn't kept; CheckOnlineSessions catches its own errors and reports
            // them through IsLoadError.
            Task.Factory.StartNew(async () =>
            {
                await this.CheckOnlineSessions();
            });
        }

        #endregion Constructor

        public bool IsDdeVersion
        {
            get
            {
                return _isDdeVersion;
            }
        }

        /// <summary>
        /// Stays null until OpenSession creates it, in DDE mode and only when a user message is
        /// required.
        /// </summary>
        public DownloadSessionActionConfirmationDialogViewModel DownloadSessionActionConfirmationDialog
        {
            get { return Get<DownloadSessionActionConfirmationDialogViewModel>("DownloadSessionActionConfirmationDialog"); }
            private set { Set(value, "DownloadSessionActionConfirmationDialog"); }
        }

        /// <summary>
        /// Holds one CloudSession per listed file and is assigned as a whole list once per load in
        /// CheckOnlineSessions.
        /// </summary>
        public List<CloudSession> CloudSessions
        {
            get
            {
                return Get<List<CloudSession>>("CloudSessions");
            }
            set
            {
                Set(value, "CloudSessions");

                OnPropertyChanged("CloudSessions");
            }
        }

        public bool IsCloudSessionSelected
        {
            get
            {
                return this.SelectedCloudSession != null;
            }
        }

        public CloudSession SelectedCloudSession
        {
            get
            {
                return Get<CloudSession>("SelectedCloudSession");
            }
            set
            {
                // IsCloudSessionSelected is computed from this value and has no storage of its
                // own, so its change is raised here.
                Set(value, "SelectedCloudSession");

                OnPropertyChanged("IsCloudSessionSelected");
            }
        }

        /// <summary>
        ///     Gets/Sets whether the view model is busy loading.
        /// </summary>
        public bool IsLoading
        {
            get { return Get<bool>("IsLoading"); }
            set
            {
                Set(value, "IsLoading");
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Set only by the catch block in CheckOnlineSessions and never cleared in this class.
        /// </summary>
        public bool IsLoadError
        {
            get { return Get<bool>("IsLoadError"); }
            set
            {
                Set(value, "IsLoadError");
                OnPropertyChanged("IsLoadError");
            }
        }

        public RelayCommand CloseCmd
        {
            get { return Get<RelayCommand>("CloseCmd"); }
            private set { Set(value, "CloseCmd"); }
        }

        public RelayCommand OpenCommand {
            get { return Get<RelayCommand>("OpenCommand"); }
            private set { Set(value, "OpenCommand"); }
        }

        public int FoundSessionsCount
        {
            get
            {
                return Get<int>("FoundSessionsCount");
            }
            set
            {
                // FoundSessionsStr is derived from this count, so its change is raised here as
                // well.
                Set(value, "FoundSessionsCount");

                OnPropertyChanged("FoundSessionsStr");
            }
        }

        public string FoundSessionsStr
        {
            get
            {
                // Formats the resource text with the count as a string; for example, a count of 12
                // puts "12" into the message.
                return String.Format(SessionBrowser.CloudLibraryFoundSessions, FoundSessionsCount.ToString());
            }
        }

        public bool IsAddSearchStrButtonEnabled
        {
            get
            {
                // Adding is enabled only when SearchString has non-whitespace text; the
                // SearchString setter raises this property's change.
                return !String.IsNullOrWhiteSpace(SearchString);
            }
        }

        public string SearchString
        {
            get
            {
                return Get<string>("SearchString");
            }
            set
            {
                Set(value, "SearchString");

                OnPropertyChanged("IsAddSearchStrButtonEnabled");
                OnPropertyChanged("SearchString");
            }
        }

        /// <summary>
        /// Starts as an empty collection inside the load task and is replaced once the load
        /// finishes; Add and RemoveAt then change the current instance.
        /// </summary>
        public ObservableCollection<string> SearchStrings
        {
            get
            {
                return Get<ObservableCollection<string>>("SearchStrings");
            }
            set
            {
                Set(value, "SearchStrings");
                OnPropertyChanged("SearchStrings");
            }
        }

        #region Methods

        /// <summary>
        /// Accept is always allowed; no accept callback is passed to the base for this window.
        /// </summary>
        public override bool CanExecuteAcceptCommand()
        {
            return true;
        }

        public override void Close()
        {
            this.CloseViewModel();
        }

        public override void SetViewModelIsSelected(bool selected)
        {
            // Publishes an empty CategoryModel list on SetToRibbon on every selection change; the
            // selected argument is not used.
            _eventAggregator.GetEvent<SetToRibbon>().Publish(new List<CategoryModel>());
        }

        /// <summary>
        /// XmlData holds the file URL set in ConvertToSession, so the download URL is the cloud
        /// base URL, a slash, then that value; a base B and a value F give B/F.
        /// </summary>
        public void OpenSession(Session session)
        {
            List<DownloadNewSessionPayload> downloadSessions = new List<DownloadNewSessionPayload>();

            // Passes false here, while the listing in CheckOnlineSessions passes true.
            var cloudUrl = _settingsFacade.GetCloudUrl(false);

            // DDE mode only queues the payload so that it can go through confirmation and login;
            // other versions publish straight away with no user attached, and the empty list then
            // sends them to the close branch below.
            if (IsDdeVersion)
            {
                downloadSessions.Add(new DownloadNewSessionPayload()
                {
                    Url = cloudUrl + "/" + session.XmlData
                });
            }
            else
            {
                _eventAggregator.GetEvent<DownloadNewSession>().Publish(new DownloadNewSessionPayload()
                    {
                        Url = cloudUrl + "/" + session.XmlData
                    });
            }

            if (downloadSessions.Count > 0)
            {
                // saveAction ignores its argument and uses the captured downloadSessions; the
                // dialog is built on those same payload objects, so the Msg it writes reaches the
                // published events.
                Action<IEnumerable<DownloadNewSessionPayload>> saveAction = new Action<IEnumerable<DownloadNewSessionPayload>>(p =>
                    {
                        // Runs with the authenticated user: each payload gets DownloadedBy set,
                        // then is published as its own event.
                        Action<User, IEnumerable<DownloadNewSessionPayload>> downloadAction = new Action<User, IEnumerable<DownloadNewSessionPayload>>((u, payload) =>
                            {
                                foreach (DownloadNewSessionPayload data in payload)
                                {
                                    data.DownloadedBy = u;
                                    _eventAggregator.GetEvent<DownloadNewSession>().Publish(data);
                                }
                            });
                        // CloseViewModel follows the authentication call; when downloadAction runs
                        // depends on WindowsLogin.
                        new WindowsLogin(_log, _loginFacade).AuthenticateForAction(downloadAction, downloadSessions, Activity.DATA_DOWNLOAD);

                        this.CloseViewModel();
                    });

                // True in DDE mode unless the application settings report CommentRequired as
                // false; a dialog then collects a message before saveAction runs.
                if (IsUserMessageRequired())
                {
                    Action<IEnumerable<DownloadNewSessionPayload>> cancelAction = new Action<IEnumerable<DownloadNewSessionPayload>>(p => this.CloseViewModel());

                    // Passing true for showMessageEditor and requireMessage keeps accept disabled
                    // until at least one character is entered; cancel only closes this window.
                    DownloadSessionActionConfirmationDialog = new DownloadSessionActionConfirmationDialogViewModel(downloadSessions, String.Format(SessionBrowser.DownloadQuestion, session.Name), SessionBrowser.DownloadTitle, true, true, saveAction, cancelAction);
                    // The dialog takes this window's theme before it is opened.
                    this.DownloadSessionActionConfirmationDialog.Theme = this.Theme;
                    this.DownloadSessionActionConfirmationDialog.IsOpen = true;
                }
                else
                {
                    // No dialog is shown, so each payload's Msg stays as it was built.
                    saveAction(downloadSessions);
                }
            }
            else
            {
                this.CloseViewModel();
            }
        }

        /// <summary>
        /// Blocks until the initial load finishes, then appends without checking for duplicates and
        /// saves the whole list through the facade.
        /// </summary>
        public void AddCloudSearchString(string searchStr)
        {
            _searchStringsLoad.Wait();

            SearchStrings.Add(searchStr);

            _sessionFacade.SetCloudSearchStrings(new List<string>(SearchStrings));

            OnPropertyChanged("SearchStrings");
        }

        public void RemoveCloudSearchStringAt(int idx)
        {
            // idx must be a valid index into SearchStrings, or RemoveAt throws
            // ArgumentOutOfRangeException; the remaining list is then saved in full.
            SearchStrings.RemoveAt(idx);

            _sessionFacade.SetCloudSearchStrings(new List<string>(SearchStrings));

            OnPropertyChanged("SearchStrings");
        }

        /// <summary>
        /// Only the exception listener is detached here; base disposal runs on every call.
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
        #endregion Methods

        #region Subroutines

        private void CloseViewModel()
        {
            /*
             * Detach listeners from the session facade to avoid any
             * memory leaks - which will result in 'zombie' view models
             * if they are not disposed properly.
             */
            if (_sessionFacade != null)
            {
                this.DetachListeners(_sessionFacade);
            }
            if (_close != null)
            {
                _close();
            }
            // IsOpen is cleared even when no close delegate was supplied.
            this.IsOpen = false;
        }

        private void InitializeListeners(ISessionBrowserFacade sessionFacade)
        {
            // Paired with DetachListeners; removal works because two delegates for the same
            // instance method on the same target compare equal.
            sessionFacade.ExceptionCaught += _sessionFacade_ExceptionCaught;
        }

        private void DetachListeners(ISessionBrowserFacade sessionFacade)
        {
            sessionFacade.ExceptionCaught -= _sessionFacade_ExceptionCaught;
        }

        private void _sessionFacade_ExceptionCaught(object sender, ExceptionEvent e)
        {
            // The message box is raised through DispatcherHelper, so it is shown from the
            // dispatcher even when the event fires on another thread.
            DispatcherHelper.Execute(new Action(() => DXMessageBox.Show(e.ErrorMessage)));
        }

        /// <summary>
        /// Runs on a pool thread started by the constructor. When cloud sessions are disabled, it
        /// clears IsLoading and returns without touching CloudSessions, FoundSessionsCount or
        /// IsLoadError.
        /// </summary>
        private async Task CheckOnlineSessions()
        {
            try
            {
                if (!_settingsFacade.IsCloudSessionsEnabled())
                {
                    this.IsLoading = false;
                    return;
                }

                var files = await WebDownloader.DownloadFileList(_settingsFacade.GetCloudUrl(true));

                var res = new List<CloudSession>();

                // Each listed file becomes one CloudSession, and its conversion to a Session
                // happens in the CloudSession constructor.
                foreach (var file in files)
                {
                    res.Add(new CloudSession(file));
                }

                this.CloudSessions = res;
            }
            catch (Exception e)
            {
                // Any failure in listing or conversion ends here: the existing list is emptied
                // when there is one, the error is logged when a log was given, and IsLoadError is
                // set.
                if (this.CloudSessions != null)
                {
                    this.CloudSessions.Clear();
                }
                if (_log != null)
                {
                    _log.Write(LogLevel.HIGH, "Error while processing Cloud Library", e);
                }
                this.IsLoadError = true;
            }
            // Reached after success and after a caught error; for example, 5 listed files give 5,
            // and a cleared or never-assigned list gives 0.
            this.FoundSessionsCount = this.CloudSessions != null ? this.CloudSessions.Count : 0;

            this.IsLoading = false;
        }

        /// <summary>
        /// Non-DDE versions never prompt. In DDE mode, prompting is the default; it turns off only
        /// when the settings task exists and reports CommentRequired as false. Wait blocks the
        /// caller until the settings arrive.
        /// </summary>
        private bool IsUserMessageRequired()
        {
            if (!IsDdeVersion)
            {
                return false;
            }

            bool value = true;
            using (Task<ApplicationSettings> settingsTask = _settingsFacade.GetApplicationSettings())
            {
                if (settingsTask != null)
                {
                    settingsTask.Wait();
                    if (settingsTask.IsCompleted)
                    {
                        value = settingsTask.Result.CommentRequired;
                    }
                }
            }
            return value;
        }

        #endregion Subroutines
    }

    /// <summary>
    /// Read-only row for one CloudFile: built from a null file, its Session is null, its string
    /// getters return null, and Published returns DateTime.MinValue.
    /// </summary>
    public class CloudSession
    {
        private CloudFile _cloudFile;

        public CloudSession(CloudFile cloudFile)
        {
            _cloudFile = cloudFile;

            this.Session = _cloudFile != null ? ConvertToSession(_cloudFile) : null;
        }

        public string Name
        {
            get
            {
                if (_cloudFile == null)
                {
                    return null;
                }

                return this._cloudFile.Name;
            }
        }

        public string Instrument
        {
            get
            {
                // The instrument name comes from the converted Session, which filled it through
                // InstrumentIdentification, and not directly from the file.
                if (Session == null || Session.Instrument == null || Session.Instrument.InstrumentType == null)
                {
                    return null;
                }

                return Session.Instrument.InstrumentType.Name;
            }
        }

        public DateTime Published
        {
            get
            {
                if (_cloudFile == null)
                {
                    return DateTime.MinValue;
                }

                return this._cloudFile.PublishedDate;
            }
        }

        public string Technologies
        {
            get
            {
                if (_cloudFile == null)
                {
                    return null;
                }

                return this._cloudFile.Technologies;
            }
        }

        public string Tags
        {
            get
            {
                if (_cloudFile == null)
                {
                    return null;
                }

                return this._cloudFile.Tags;
            }
        }

        public string Url
        {
            get
            {
                if (_cloudFile == null)
                {
                    return null;
                }

                return this._cloudFile.Url;
            }
        }

        public Session Session { get; private set; }

        /// <summary>
        /// Each call makes a new Guid, so the same cloud file gets a different Id every time the
        /// list loads. The instrument type carries the file's product id and identifier, and the
        /// publishing user is reused as the executor.
        /// </summary>
        private Session ConvertToSession(CloudFile s)
        {
            Session session = new Session();

            session.Id = Guid.NewGuid();
            session.Name = s.Name;
            session.User = new User()
            {
                DomainName = "Example Lab Instruments"
            };
            // ToLocalTime treats a DateTime of Unspecified kind as UTC; creation time, execution
            // start and execution end all share this one value.
            session.CreationTime = s.PublishedDate.ToLocalTime();
            session.Instrument = new Instrument()
            {
                InstrumentType = new InstrumentType()
                {
                    ProductId = s.ProductId,
                    Name = InstrumentIdentification.GetInstrumentName(s.ProductId, s.Instrument),
                    Identifier = s.Instrument
                }
            };
            // Hack: Use XmlData to store URL value temporarily
            session.XmlData = s.Url;

            session.ExecutedBy = session.User;
            session.ExecutionStart = session.CreationTime;
            session.ExecutionEnd = session.CreationTime;

            return session;
        }
    }

    /// <summary>
    /// Confirmation dialog whose accept result is the list of payloads; every change to the user
    /// message is copied into each payload's Msg.
    /// </summary>
    public class DownloadSessionActionConfirmationDialogViewModel : ChildWindowViewModelBase<IEnumerable<DownloadNewSessionPayload>>
    {
        #region Fields

        private string _userMessage = string.Empty;

        private readonly IEnumerable<DownloadNewSessionPayload> _downloads;

        #endregion

        #region Constructor

        /// <summary>
        /// downloads must be non-null and non-empty, and questionText and title must be non-empty,
        /// or the constructor throws; cancelActionCallback may be left out.
        /// </summary>
        public DownloadSessionActionConfirmationDialogViewModel(IEnumerable<DownloadNewSessionPayload> downloads, string questionText, string title, bool showMessageEditor, bool requireMessage,
          Action<IEnumerable<DownloadNewSessionPayload>> saveActionCallback,
          Action<IEnumerable<DownloadNewSessionPayload>> cancelActionCallback = null)
          : base(saveActionCallback, cancelActionCallback, Guid.NewGuid())
        {
            if (downloads == null)
            {
                throw new ArgumentNullException("downloads");
            }

            if (!downloads.Any())
            {
                throw new ArgumentException("No sessions selected for downloads.", "downloads");
            }

            if (string.IsNullOrEmpty(questionText))
            {
                throw new ArgumentException("Question text cannot be empty.", "questionText");
            }

            if (string.IsNullOrEmpty(title))
            {
                throw new ArgumentException("Title cannot be empty.", "title");
            }

            _downloads = downloads;
            this.Title = title;
            this.QuestionText = questionText;
            // With RequireMessage on, a minimum of 1 means any non-empty text enables accept.
            this.MinMessageLength = 1;
            this.ShowMessageEditor = showMessageEditor;
            this.RequireMessage = requireMessage;
            this.AllowCancel = true;
            // Assigning through the property, not the field, writes the first Msg into every
            // payload and sets AcceptCallBackParameter; without the editor the message is a fixed
            // value.
            this.UserMessage = showMessageEditor ? string.Empty : "0";
        }

        #endregion Constructor

        #region Properties

        public string UserMessage
        {

            get
            {
                return _userMessage;
            }

            set
            {
                _userMessage = value;
                // Every assignment changes the payload objects the caller passed in, so the
                // caller's own list sees each new message.
                foreach (DownloadNewSessionPayload download in _downloads)
                {
                    download.Msg = _userMessage;
                }
                // Set on every change, including the one in the constructor, so it is never left
                // unset once construction finishes.
                AcceptCallBackParameter = _downloads;
                OnPropertyChanged(() => UserMessage);
            }
        }

        public string Title { get; private set; }

        public string QuestionText { get; private set; }

        public bool ShowMessageEditor { get; private set; }

        public bool RequireMessage { get; private set; }

        public int MinMessageLength { get; set; }

        public bool AllowCancel { get; private set; }

        #endregion Properties

        #region Methods

        public override bool CanExecuteAcceptCommand()
        {
            if (this.RequireMessage)
            {
                // With RequireMessage true and MinMessageLength 1, a null or empty message returns
                // false and "a" returns true; a minimum of 0 or less turns the check off.
                if (this.MinMessageLength > 0 && (string.IsNullOrEmpty(this.UserMessage) || this.UserMessage.Length < this.MinMessageLength))
                {
                    return false;
                }
            }

            return true;
        }

        protected override void Cancel(object parameter)
        {
            // A bool parameter of true makes cancel do nothing; any other parameter, including
            // null or false, goes on to the base cancellation.
            if (parameter is bool && (bool)parameter)
            {
                return;
            }

            base.Cancel(parameter);
        }

        #endregion Methods
    }
}
