using System;
using System.Collections.ObjectModel;
using DevExpress.Mvvm.Native;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.UI.App.WpfUI.Common.Commands;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;

namespace Brimerel.MIP.UI.SessionBrowserModule.ViewModels
{
    /// <summary>
    /// Design-time sample data for the export view, adding export-specific members to the
    /// open-session sample.
    /// </summary>
    public class DesignTimeExportDataViewModel : DesignTimeOpenSessionViewModel
    {
        public DesignTimeExportDataViewModel()
        {
            // Fixed theme name so the designer renders one consistent look.
            this.Theme = "Office2010Blue";

            // Runs after the base constructor, so this replaces any directory list set there with
            // one sample entry.
            this.SessionDirs = new ObservableCollection<DirectoryData>() {
                new DirectoryData(this)
                {
                    // The Id is new on every construction and ParentId is Guid.Empty.
                    Directory = "Root",
                    Id = Guid.NewGuid(),
                    ParentId = Guid.Empty,
                    Name = String.Empty
                }
            };
        }

        /// <summary>
        /// Gets or sets the command to confirm session selection.
        /// </summary>
        public RelayCommand OkCmd { get; private set; }

        /// <summary>
        /// Gets or sets the command to get the export directory.
        /// </summary>
        public RelayCommand BrowseCmd { get; private set; }

        /// <summary>
        /// Gets or sets the export directory
        /// </summary>
        public string ExportPath { get; set; }
    }
}
