namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using DevExpress.Xpf.Grid;

    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.UI.App.WpfUI.Common;
    using Brimerel.MIP.UI.SessionBrowserModule.Models;

    /// <summary>
    /// Provides the view model for the import data step2 view
    /// </summary>
    public class ImportDataFinishViewModel : WizardStepViewModelBase<ImportDataModel>
    {
        #region Fields

        /// <summary>
        ///     Refers to the session browser facade.
        /// </summary>
        private readonly ISessionBrowserFacade _facade;

        /// <summary>
        ///     Refers to the parent wizard view model.
        /// </summary>
        private readonly ImportDataWizardViewModel _container;

        /// <summary>
        ///     Refers to the business object.
        /// </summary>
        private readonly ImportDataModel _bo;

        /// <summary>
        ///     The close action
        /// </summary>
        private Action _close;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportDataFinishViewModel"/> class.
        /// </summary>
        /// <param name="businessObject">
        /// The business object.
        /// </param>
        /// <param name="container">
        /// The container.
        /// </param>
        /// <param name="facade">
        /// The facade.
        /// </param>
        /// <param name="settingsFacade">
        /// The settings facade.
        /// </param>
        /// <param name="closeAction">
        /// The close action.
        /// </param>
        /// <param name="isDdeVersion">If true, this is a DDE Version.</param>
        public ImportDataFinishViewModel(ImportDataModel businessObject, ImportDataWizardViewModel container, ISessionBrowserFacade facade, ISettingsFacade settingsFacade, Action closeAction, bool isDdeVersion)
            : base(businessObject)
            {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (facade == null)
            {
                throw new ArgumentNullException("facade");
            }

            if (businessObject == null)
            {
                // base(businessObject) has already run by this point, so the base constructor
                // receives a null business object before this check throws.
                throw new ArgumentNullException("businessObject");
            }

            this._bo = businessObject;
            this._close = closeAction;
            this._facade = facade;
            this._container = container;
            this.IsDdeVersion = isDdeVersion;

            // The facade keeps a reference to this handler until Close removes it. Without Close,
            // this step keeps reacting to later import reads.
            this._facade.GetImportItemsEvent += this.OnFacadeOnGetImportItemsEvent;
        }

        #region Properties

        /// <summary>
        /// Gets the name of the viewmodel/view, that is typically shown in tab headers.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.SessionBrowser.ImportStep2Header; }
        }

        /// <summary>
        /// Gets a flag indicating whether to show this step's header in the UI or not
        /// </summary>
        public override bool HideStepHeaders
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a flag indicating whether the DDE version is used
        /// </summary>
        public bool IsDdeVersion
        {
            get
            {
                // The getter and setter must use the same key string, or reads miss the stored
                // value.
                return this.Get<bool>("IsDdeVersion");
            }

            private set
            {
                this.Set(value, "IsDdeVersion");
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether user should be required to enter some message for the session, when import can be done.
        /// </summary>
        public bool IsUserMessageRequired
        {
            get
            {
                return this.Get<bool>("IsUserMessageRequired");
            }

            set
            {
                this.Set(value, "IsUserMessageRequired");
            }
        }

        /// <summary>
        ///     Gets a flag indicating whether the validation failed.
        /// </summary>
        public bool ValidationFailed
        {
            get
            {
                return this.Get<bool>("ValidationFailed");
            }

            private set
            {
                this.Set(value, "ValidationFailed");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        ///     Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///     <c>True</c> if this instance is valid, <c>false</c> if not.
        /// </returns>
        public override bool IsValid()
        {
            // A valid step needs all of these: at least one selected session, no failed
            // validation, a completed read, and a user message if one is required.
            return this._bo.SelectedSessions.Any() && !this.ValidationFailed && this._bo.CanFinish
                && (!this.IsUserMessageRequired || !string.IsNullOrEmpty(this.BusinessObject.UserMessage));
        }

        /// <summary>
        /// step specific things to prepare the step
        /// </summary>
        public override void BeforeShow()
        {
            ValidationFailed = false;

            if (_bo != null)
            {
                // Finishing stays blocked until FillItems completes a successful read.
                _bo.CanFinish = false;
                // The file is read again only when a path is set and the model asks for it. The
                // flag is cleared after the request, so showing the step again does not re-read
                // the file.
                if (!string.IsNullOrEmpty(_bo.ImportPath) && _bo.UpdateImportList)
                {
                    _bo.IsBusy = true;
                    _bo.ImportSessions.Clear();

                    // we need to determine the file type of the visible sessions
                    ImportFileType importType = ImportFileType.Unknown;
                    // The extension check ignores case, so "Data.MSKY" gives ".msky" and maps to
                    // SkyFile. Any other extension, or none, leaves the type Unknown.
                    if (Path.GetExtension(_bo.ImportPath).ToLower() == ".txt")
                    {
                        importType = ImportFileType.MgoFile;
                    }
                    else if (Path.GetExtension(_bo.ImportPath).ToLower() == ".msky")
                    {
                        importType = ImportFileType.SkyFile;
                    }
                    else if (Path.GetExtension(_bo.ImportPath).ToLower() == ".asky")
                    {
                        importType = ImportFileType.SkyAppFile;
                    }

                    this._facade.GetImportItems(_bo.ImportPath, importType);
                    _bo.UpdateImportList = false;
                }

                // Rebuilt from ImportSessions as it is right now. A read requested above fills the
                // lists later, through the event handler.
                _bo.SelectedSessions.Clear();

                // import list was updated let us check if all items can be imported
                foreach (var session in _bo.ImportSessions)
                {
                    if (!session.Validated)
                    {
                        // A single unvalidated session empties the selection and fails the whole
                        // step.
                        _bo.SelectedSessions.Clear();
                        this.ValidationFailed = true;
                        return;
                    }

                    _bo.SelectedSessions.Add(session);
                }
            }
        }

        /// <summary>
        /// step specific things to do, before the step is left
        /// </summary>
        public override void Close()
        {
            // Unsubscribe first, so no import result can arrive while the base close is still
            // running.
            this._facade.GetImportItemsEvent -= OnFacadeOnGetImportItemsEvent;
            base.Close();
        }


        /// <summary>
        /// called when the sessions contained in the import file have been read
        /// </summary>
        /// <param name="s">event sender (not used)</param>
        /// <param name="e">generic event args containing sessions info or error information</param>
        private void OnFacadeOnGetImportItemsEvent(object s, GenericEvent<System.Collections.Generic.IEnumerable<ImportItem>> e)
        {
            this.ValidationFailed = !e.Success;
            OnPropertyChanged("ValidationError");

            // A null result closes the whole wizard, whether or not the read reported success.
            if (e.Result == null)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(
                    Resources.SessionBrowser.UnsupportedImportFileFormatDialogMessage,
                    Resources.SessionBrowser.UnsupportedImportFileFormatDialogCaption,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand);
                this._container.Close();
                return;
            }

            // On a failed read that still returns items, nothing is filled and CanFinish stays
            // false from BeforeShow.
            if (e.Success)
            {
                FillItems(e.Result);
            }
        }

        /// <summary>
        /// fills the importable items into the import and selection lists
        /// </summary>
        /// <param name="e">the items read from the import file</param>
        private async void FillItems(System.Collections.Generic.IEnumerable<ImportItem> e)
        {
            // async void: the event handler returns before the items are added, and the caller
            // cannot observe exceptions thrown here. Items with CanImport false are skipped
            // without notice.
            foreach (var session in e)
            {
                if (!session.Validated)
                {
                    // The loop stops at the first unvalidated item. CanFinish is still set true
                    // below, but ValidationFailed keeps IsValid false.
                    this._bo.ImportSessions.Clear();
                    this.ValidationFailed = true;
                    OnPropertyChanged("ValidationFailed");
                    break;
                }

                if (session.CanImport)
                {
                    _bo.ImportSessions.Add(session);
                    _bo.SelectedSessions.Add(session);

                    // small tact delay, to give wpf a time to add items on screen in progressive way
                    await Task.Delay(1);
                }
            }

#pragma warning disable 618
            // Warning 618 is the obsolete-member warning; it is suppressed only around the IsBusy
            // assignment.
            _bo.IsBusy = false;
#pragma warning restore 618
            // Set only after the last item is added, so IsValid stays false while items are still
            // arriving.
            _bo.CanFinish = true;
        }
        #endregion
    }
}
