namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    using DevExpress.Xpf.Core;

    using Microsoft.Practices.Prism.Events;

    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.UI.App.WpfUI.Common;
    using Brimerel.MIP.UI.App.WpfUI.Common.Commands;
    using Brimerel.MIP.UI.App.WpfUI.Common.Login;
    using Brimerel.MIP.UI.App.WpfUI.Common.ViewModels;
    using Brimerel.MIP.UI.SessionBrowserModule.Models;
    using Brimerel.MIP.UI.SessionBrowserModule.Views;

    /// <summary>
    /// Viewmodel for the import data wizard.
    /// </summary>
    public class ImportDataWizardViewModel : ChildWindowViewModelBase<bool>
    {
        #region Fields

        /// <summary>
        /// max sessions, we want to ask confirmation before import
        /// </summary>
        private const int NUMBER_OF_SESSIONS_TO_ASK_CONFIRMATION_LIMIT = 1; 

        /// <summary>Refers to the steps of the wizard</summary>
        private static List<CompleteStep<ImportDataModel>> _stepList;

        /// <summary>Refers to the parent view's close action.</summary>
        private readonly Action _close;

        /// <summary>Refers to the view model of the wizard.</summary>
        private readonly WizardViewModel<ImportDataModel> _wizModel;

        /// <summary>Refers to the session browser facade.</summary>
        private readonly ISessionBrowserFacade _facade;

        /// <summary>
        /// The string builder used in EventHandlers
        /// </summary>
        private readonly StringBuilder _sb;

        /// <summary>
        /// The login facade
        /// </summary>
        private readonly ILoginFacade _loginFacade;

        /// <summary>
        /// Reference to the event aggregator.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The log
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// The application version
        /// </summary>
        private readonly ApplicationVersion _applicationVersion;

        /// <summary>Refers to the wizard viewmodel.</summary>
        private IWizardViewModel _wizardViewModel;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportDataWizardViewModel" /> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="settingsFacade">The settings facade.</param>
        /// <param name="close">The close.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="loginFacade">The login facade.</param>
        /// <param name="log">The log.</param>
        /// <param name="version">The application version.</param>
        /// <param name="importFilePath">The import file path.</param>
        public ImportDataWizardViewModel(ISessionBrowserFacade facade, ISettingsFacade settingsFacade, Action close, IEventAggregator eventAggregator, ILoginFacade loginFacade, ILog log, ApplicationVersion version, string importFilePath)
            : base(null, Guid.Empty)
        {
            // The facade events subscribed here are removed in Close. Every path that ends the
            // wizard goes through Close, except ImportSessions, which only clears IsOpen.
            this._close = close;
            this._facade = facade;
            this._sb = new StringBuilder();
            this._loginFacade = loginFacade;
            this._log = log;
            this._applicationVersion = version;
            this._eventAggregator = eventAggregator;

            this.CanCancel = true;
            // CanCancel raises no command requery by itself. SetCancelAndBackButtonsEnabled calls
            // RaiseCanExecuteChanged for that.
            this.CancelCmd = new RelayCommand(o => this.Cancel(), o => this.CanCancel);

            this._facade.XmlImportedEvent += this.OnFacadeOnXmlImportedEvent;
            this._facade.ExceptionCaught += this.OnFacadeOnExceptionCaught;

            ImportDataModel dataModel = new ImportDataModel(null, facade, settingsFacade, close, eventAggregator, version, loginFacade);
            this._wizModel = new WizardViewModel<ImportDataModel>(dataModel) { CanMoveBackFromLastStep = true };

            // The import path and the update flag are set before the steps are created and
            // provided.
            this._wizModel.BusinessObject.UpdateImportList = true;
            this._wizModel.BusinessObject.ImportPath = importFilePath;

            this._wizModel.ProvideSteps(this.CreateSteps(this._wizModel.BusinessObject, facade, settingsFacade, close, version == ApplicationVersion.DDE));
            this.WizardVM = this._wizModel;
        }
        #endregion

        #region Commands

        /// <summary>
        /// gets the cancel command
        /// </summary>
        public RelayCommand CancelCmd { get; private set; }

        /// <summary>
        /// Gets/sets the wizard viewmodel.
        /// </summary>
        public IWizardViewModel WizardVM
        {
            get
            {
                return this._wizardViewModel;
            }

            set
            {
                // Notifies only on a real change.
                if (this._wizardViewModel != value)
                {
                    this._wizardViewModel = value;
                    this.OnPropertyChanged(() => this.WizardVM);
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// gets/sets a flag indicating whether the wizard can be cancelled
        /// </summary>
        public bool CanCancel
        {
            get
            {
                return this.Get<bool>("CanCancel");
            }

            set
            {
                this.Set(value, "CanCancel");
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether user should be required to enter some message for the imported session.
        /// </summary>
        public bool IsUserMessageRequired
        {
            get
            {
                // Reports false when there is no finish step.
                return this.FinishViewModel != null && this.FinishViewModel.IsUserMessageRequired;
            }

            set
            {
                if (this.FinishViewModel != null)
                {
                    this.FinishViewModel.IsUserMessageRequired = value;
                }
            }
        }

        /// <summary>
        /// Gets the finish view model.
        /// </summary>
        private ImportDataFinishViewModel FinishViewModel
        {
            get
            {
                // The step list is static, so this always reads the steps of the most recently
                // constructed wizard.
                CompleteStep<ImportDataModel> completeStep = _stepList.FirstOrDefault(x => x.ViewModel is ImportDataFinishViewModel);
                if (completeStep == null)
                {
                    return null;
                }

                return completeStep.ViewModel as ImportDataFinishViewModel;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// If this method returns true, the command Accept (OK) is enabled, else disabled.
        /// </summary>
        /// <returns>True if closing is allowed, false if not.</returns>
        public override bool CanExecuteAcceptCommand()
        {
            return true;
        }

        /// <summary>
        /// Clean up all instantiated view models before closing window.
        /// </summary>
        public override void Close()
        {
            // Steps are closed and the parent is notified first. The facade handlers are detached
            // afterwards, which also works when Close is called from inside those handlers.
            this.CloseViewModel();
            this._facade.XmlImportedEvent -= this.OnFacadeOnXmlImportedEvent;
            this._facade.ExceptionCaught -= this.OnFacadeOnExceptionCaught;
        }

        /// <summary>
        /// Finishes the data model.
        /// </summary>
        /// <param name="dataModel">The data model.</param>
        public async Task Finish(ImportDataModel dataModel)
        {
            // A null model simply closes the wizard.
            if (dataModel == null)
            {
                this.Close();
                return;
            }

            bool proceed = true;

            // The dialog is shown only when more than one session is selected, because of the
            // short-circuit. Answering anything but Yes leaves the wizard open with Finish
            // re-enabled.
            if (dataModel.SelectedSessions.Count > NUMBER_OF_SESSIONS_TO_ASK_CONFIRMATION_LIMIT && 
                DXMessageBox.Show(
                Resources.SessionBrowser.ImportStep2SelectSessionsMultipleFoundSelectQuestion, 
                Resources.SessionBrowser.ImportStep2SelectSessionsMultipleFoundCaption, 
                System.Windows.MessageBoxButton.YesNo, 
                System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
            {
                proceed = false;
                dataModel.CanFinish = true;
            }

            if (proceed)
            {
                if (this._applicationVersion == ApplicationVersion.DDE)
                {
                    dataModel.IsImporting = true;

                    WindowsLogin windowsLogin = new WindowsLogin(_log, _loginFacade);
                    // Starts as a completed task, so the await below does nothing if
                    // authentication never invokes the action.
                    Task import = Task.CompletedTask;
                    // The import runs inside the authenticated action. Its task is captured so it
                    // can be awaited after authentication returns.
                    bool success = await windowsLogin.AuthenticateForAction(
                        new Action<User, ImportDataModel>((user, model) => import = this.ImportSessions(user, model)), 
                        dataModel,
                        Platform.Domain.Activity.Run);
                    await import;

                    if (!success)
                    {
                        dataModel.CanFinish = true;
                    }

                    dataModel.IsImporting = false;
                }
                else
                {
                    // Without DDE, no login is done and the user is null.
                    await ImportSessions(null, dataModel);
                }
            }
        }

        /// <summary>
        ///     Creates the wizard steps.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="facade">The facade.</param>
        /// <param name="settingsFacade">The settings facade.</param>
        /// <param name="closeAction">The close action.</param>
        /// <param name="isDdeVersion">If true, DDE version is used.</param>
        /// <returns>All wizard steps.</returns>
        private List<CompleteStep<ImportDataModel>> CreateSteps(
            ImportDataModel model,
            ISessionBrowserFacade facade,
            ISettingsFacade settingsFacade,
            Action closeAction,
            bool isDdeVersion)
        {
            // _stepList is static. Steps left by an earlier wizard are closed before the list is
            // replaced.
            if (_stepList != null && _stepList.Count > 0)
            {
                foreach (var step in _stepList)
                {
                    step.ViewModel.Close();
                }
            }

            ImportDataFinishViewModel finishVm =
                new ImportDataFinishViewModel(model, this, facade, settingsFacade, null, isDdeVersion);

            _stepList = new List<CompleteStep<ImportDataModel>>
                            {
                                new CompleteStep<ImportDataModel>
                                    {
                                        ViewModel = finishVm,
                                        ViewType = typeof(ImportDataFinishView)
                                    }
                            };

            return _stepList;
        }
        
        /// <summary>
        /// imports the sessions
        /// </summary>
        /// <param name="user">user which did the login</param>
        /// <param name="dataModel">import model</param>
        private async Task ImportSessions(User user, ImportDataModel dataModel)
        {
            // Cancel and Back stay disabled for the whole import.
            this.SetCancelAndBackButtonsEnabled(false);

            // we need to determine the file type of the visible sessions
            ImportFileType importType = ImportFileType.Unknown;
            string importPath = string.Empty;

            // The extension is compared in lower case, so "Run.MSKY" is treated as a Sky file.
            if (Path.GetExtension(dataModel.ImportPath).ToLower() == ".txt")
            {
                importType = ImportFileType.MgoFile;
                importPath = dataModel.ImportPath;
            }
            else if (Path.GetExtension(dataModel.ImportPath).ToLower() == ".msky")
            {
                importType = ImportFileType.SkyFile;
                importPath = dataModel.ImportPath;
            }
            else if (Path.GetExtension(dataModel.ImportPath).ToLower() == ".asky")
            {
                importType = ImportFileType.SkyAppFile;
                importPath = dataModel.ImportPath;
            }
            else
            {
                // legacy items are imported from the import path, others from their own file path
                importPath = dataModel.SelectedSessions.First().IsLegacy ? 
                    dataModel.ImportPath : 
                    dataModel.SelectedSessions.First().FilePath;
            }

            dataModel.IsImporting = true;
            IEnumerable<Session> sessions;
            try
            {
                sessions = await this._facade.ImportSessions(
                    user,
                    importPath,
                    dataModel.SelectedSessions,
                    importType,
                    dataModel.UserMessage);
            }
            catch (Exception e)
            {
                // a failed import is reported as the facade reports its caught exceptions
                this.OnFacadeOnExceptionCaught(this._facade, new ExceptionEvent { ErrorMessage = e.Message });
                // The exception handler closes the wizard, so the buttons are not re-enabled on
                // this path.
                return;
            }

            // Each imported session opens in its own view. A null or empty result shows the
            // unsupported format message instead.
            if (sessions != null && sessions.Any())
            {
                foreach (var session in sessions)
                {
                    this._eventAggregator.GetEvent<OpenSessionView>()
                        .Publish(new OpenSessionViewPayload
                        {
                            Session = session
                        });
                }
            }
            else
            {
                // no session found or some other reason (empty file, encoding problem etc..)
                DispatcherHelper.Execute(() => DXMessageBox.Show(
                    Resources.SessionBrowser.UnsupportedImportFileFormatDialogMessage,
                    Resources.SessionBrowser.UnsupportedImportFileFormatDialogCaption,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand));
            }

            this.SetCancelAndBackButtonsEnabled(true);

            this.IsOpen = false;
        }

        /// <summary>
        ///     Cancels this instance.
        /// </summary>
        private void Cancel()
        {
            // Resets the model so that the next wizard rebuilds the import list from scratch.
            this._wizModel.BusinessObject.ImportPath = string.Empty;
            this._wizModel.BusinessObject.ImportSessions.Clear();
            this._wizModel.BusinessObject.UpdateImportList = true;
            this.Close();
        }

        /// <summary>
        /// Closes the view model
        /// </summary>
        private void CloseViewModel()
        {
            // Closes each step's business object as well as the step itself.
            foreach (var step in _stepList)
            {
                step.ViewModel.BusinessObject.Close();
                step.ViewModel.Close();
            }

            if (this._close != null)
            {
                this._close();
            }

            this.IsOpen = false;
        }

        /// <summary>
        /// Handles the OnExceptionCaught event of the Facade control.
        /// </summary>
        /// <param name="s">The source of the event.</param>
        /// <param name="e">The <see cref="Brimerel.MIP.Platform.Domain.ExceptionEvent" /> instance containing the event data.</param>
        private void OnFacadeOnExceptionCaught(object s, ExceptionEvent e)
        {
            // The builder is shared between both handlers, so it is cleared before each message.
            this._sb.Clear();
            this._sb.AppendLine(Resources.SessionBrowser.ImportResultDlgTextFailed);
            this._sb.AppendLine(Resources.SessionBrowser.ImportResultDlgTextFailed2);
            this._sb.Append(e.ErrorMessage);

            var payload = new SendMessagePayload
                              {
                                  Message = this._sb.ToString(),
                                  SendMessageType = SendMessagePayload.MessageType.Warning
                              };

            this._eventAggregator.GetEvent<SendMessage>().Publish(payload);

            // Any exception reported by the facade ends the wizard.
            this.Close();
        }

        /// <summary>
        /// Called when [facade on xml import event].
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="e">The event data containing the imported sessions.</param>
        private void OnFacadeOnXmlImportedEvent(object s, GenericEvent<IEnumerable<Session>> e)
        {
            // Failed results are ignored here. Only successes produce a message and close the
            // wizard.
            if (e.Success)
            {
                this._sb.Clear();
                this._sb.AppendLine(Resources.SessionBrowser.ImportResultDlgTextSuccess);
                // Three sessions use the multi-session text with 3, and a single session uses the
                // single-session text.
                this._sb.AppendLine(string.Format(e.Result.Count() > 1 ? Resources.SessionBrowser.ImportResultDlgTextSuccessMultiSession : Resources.SessionBrowser.ImportResultDlgTextSuccessSingleSession, e.Result.Count()));

                var i = e.Result.Count();
                foreach (var file in e.Result)
                {
                    this._sb.Append(file.Name);

                    // The counter puts a line break between names but none after the last: A, B
                    // and C give "A", "B" and "C" on three lines.
                    if (--i > 0)
                    {
                        this._sb.AppendLine();
                    }
                }

                if (this._wizModel != null)
                {
                    this._wizModel.BusinessObject.IsImporting = false;
                }
             
                var payload = new SendMessagePayload
                                  {
                                      Message = this._sb.ToString(),
                                      SendMessageType = SendMessagePayload.MessageType.Success
                                  };
                this._eventAggregator.GetEvent<SendMessage>().Publish(payload);
                this.Close();
            }
        }

        /// <summary>
        ///     Sets the cancel and back buttons enabled.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        private void SetCancelAndBackButtonsEnabled(bool enable)
        {
            this.CanCancel = enable;
            this.CancelCmd.RaiseCanExecuteChanged();

            this._wizModel.CanMoveBackFromLastStep = enable;
        }
        #endregion
    }
}
