namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    using Microsoft.Win32;

    using Brimerel.MIP.UI.App.WpfUI.Common;
    using Brimerel.MIP.UI.App.WpfUI.Common.Commands;
    using Brimerel.MIP.UI.SessionBrowserModule.Models;
    using Brimerel.MIP.UI.SessionBrowserModule.Resources;

    /// <summary>
    /// Provides the view model for the import data step1 view
    /// </summary>
    public class ImportDataSelectPathViewModel : WizardStepViewModelBase<ImportDataModel>
    {
        #region Fields

        /// <summary>Refers to the initial directory for dialog.</summary>
        private static string _dialogPath;

        /// <summary>
        /// The last import path
        /// </summary>
        private string _lastImportPath;

        /// <summary>
        ///     Refers to info model.
        /// </summary>
        private ImportDataModel _dataModel;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportDataSelectPathViewModel"/> class.
        /// </summary>
        /// <param name="businessObject">The businessobject passed to the wizard form when invoked.</param>
        public ImportDataSelectPathViewModel(ImportDataModel businessObject) : base(businessObject)
        {
            // The browse command is attached to the shared data model, so the view binds it
            // through the model rather than through this step.
            this._dataModel = businessObject;

            this._dataModel.BrowseCmd = new RelayCommand(o => this.BrowsePath());
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the viewmodel/view, that is typically shown in tab headers.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.SessionBrowser.ImportStep1Header; }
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
            // The step is valid as soon as a path has been chosen. The file itself is not checked
            // here.
            return !string.IsNullOrEmpty(this._dataModel.ImportPath);
        }

        /// <summary>
        /// step specific things to prepare the step
        /// </summary>
        public override void BeforeShow()
        {
            // at this point we reset the last import path so we get the import list initialized
            this._dataModel.ImportPath = _lastImportPath = string.Empty;
        }

        /// <summary>
        /// Helper method to start the dialog to select a path the user wants to import from
        /// </summary>
        private void BrowsePath()
        {
            // The filter offers four file types and defaults to .ska. Files of other types cannot
            // be picked through this dialog.
            var dlg = new OpenFileDialog
            {
                Filter = "SkanIt data file (*.ska)|*.ska|Multiskan GO data file (*.txt)|*.txt|Multiskan Sky data file (*.msky)|*.msky|Multiskan Sky app data file (*.asky)|*.asky",
                DefaultExt = ".ska",
                RestoreDirectory = false
            };
            if (dlg.ShowDialog().Value)
            {
                this._dataModel.ImportPath = dlg.FileName;
                _dialogPath = dlg.FileName;
                
                // do update items when import path changed
                if (this._lastImportPath != this._dataModel.ImportPath)
                {
                    this._dataModel.UpdateImportList = true;
                    this._lastImportPath = this._dataModel.ImportPath;
                }
                else
                {
                    this._dataModel.UpdateImportList = false;
                }
            }
        }
        #endregion
    }
}
