/*
 * Code-behind for the import wizard's finish step. A selection change in its grid is forwarded to
 * the ImportDataFinishViewModel's business object so it can react to the newly selected sessions.
 * The view also implements INotifyPropertyChanged itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using Brimerel.MIP.UI.SessionBrowserModule.ViewModels;
using MessageBox = System.Windows.MessageBox;

namespace Brimerel.MIP.UI.SessionBrowserModule.Views
{
    /// <summary>
    /// Interaction logic for ImportDataFinishView.xaml
    /// </summary>
    public partial class ImportDataFinishView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first means an unsubscribe between the null check and the call
            // cannot leave a null delegate to be invoked.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public ImportDataFinishView()
        {
            InitializeComponent();
        }

        private void Grid_OnSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            // If the DataContext is not an ImportDataFinishViewModel, the selection change is
            // ignored.
            var vm = this.DataContext as ImportDataFinishViewModel;
            if (vm != null)
            {
                vm.BusinessObject.SessionSelectionChanged();
            }
        }
    }
}
