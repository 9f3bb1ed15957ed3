/*
 * Code-behind for the DevExpress window that shows the download confirmation; its behaviour comes
 * from the bound dialog view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;

namespace Brimerel.MIP.UI.SessionBrowserModule.Views
{
    /// <summary>
    /// Interaction logic for DownloadSessionActionConfirmationDialog.xaml
    /// </summary>
    public partial class DownloadSessionActionConfirmationDialog : DXWindow
    {
        public DownloadSessionActionConfirmationDialog()
        {
            InitializeComponent();
        }
    }
}
