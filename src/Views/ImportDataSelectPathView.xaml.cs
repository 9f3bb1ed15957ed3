/*
 * Code-behind for the import wizard's path selection step; it only loads its XAML.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Brimerel.MIP.UI.SessionBrowserModule.Views
{
    /// <summary>
    /// Interaction logic for ImportDataSelectPathView.xaml
    /// </summary>
    public partial class ImportDataSelectPathView : UserControl
    {
        public ImportDataSelectPathView()
        {
            InitializeComponent();
        }
    }
}
