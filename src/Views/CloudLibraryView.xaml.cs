/*
 * Code-behind for the cloud library view, which hands search input, saved-search chips and grid
 * events to its CloudLibraryViewModel. The view model is picked up when the DataContext changes,
 * and its property changes are watched to pop up the download confirmation dialog. A remembered
 * caret position lets a clicked saved search string be inserted where the user last left the
 * caret, even though the click moves focus off the search box.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brimerel.MIP.UI.SessionBrowserModule.ViewModels;
using Brimerel.MIP.UI.App.WpfUI.Common;
using Brimerel.MIP.UI.App.WpfUI.Common.UserControls;
using Brimerel.MIP.Platform.Domain;
using DevExpress.Xpf.Editors;

namespace Brimerel.MIP.UI.SessionBrowserModule.Views
{
    /// <summary>
    /// Interaction logic for CloudLibraryView.xaml
    /// </summary>
    public partial class CloudLibraryView : UserControl
    {
        private CloudLibraryViewModel _vm;
        /// <summary>
        /// Fixes an inconsistency with the search box
        /// </summary>
        private int _cursorPosition;
        /// <summary>
        /// Set just before the search box text is rewritten so that the SelectionChanged fired by
        /// that rewrite does not overwrite the caret position computed by the insert.
        /// </summary>
        private bool _justInserted;
        public CloudLibraryView()
        {
            InitializeComponent();
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = this.DataContext as CloudLibraryViewModel;
            if (_vm != null)
                _vm.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a newly assigned, non-null dialog view model opens a dialog; clearing the
            // property does nothing here.
            if (e.PropertyName != "DownloadSessionActionConfirmationDialog" || _vm.DownloadSessionActionConfirmationDialog == null)
                return;

            var dialogVm = _vm.DownloadSessionActionConfirmationDialog;

            // The dialog is modeless and owned by the window hosting this view; it is closed when
            // its view model's IsOpen turns false while it is still visible.
            var dialog = new DownloadSessionActionConfirmationDialog() { DataContext = dialogVm, Owner = Window.GetWindow(this) };
            dialogVm.PropertyChanged += (s, a) =>
            {
                if (a.PropertyName == "IsOpen" && !dialogVm.IsOpen && dialog.IsVisible)
                    dialog.Close();
            };
            dialog.Show();
        }

        private void SearchTextEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            _vm.SearchString = e.NewValue == null ? null : e.NewValue.ToString();
        }

        private void SearchTextEdit_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!_justInserted)
                _cursorPosition = this.SearchBox.SelectionStart;
            _justInserted = false;
        }

        private void AddSearchStrButton_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(_vm.SearchString))
                _vm.AddCloudSearchString(_vm.SearchString);
        }

        private void SavedStringCrossButton_Click(object sender, RoutedEventArgs e)
        {
            _justInserted = true;
            var s = (string)((CrossButton)sender).Content;
            // With a selection, the selected text is replaced by the saved string. Otherwise the
            // string is inserted at the remembered caret position, with a leading space if the
            // preceding character is not whitespace, e.g. text "abc", caret 3, string "x" gives
            // "abc x".
            if (this.SearchBox.SelectionLength > 0)
            {
                _cursorPosition = this.SearchBox.SelectionStart;
                this.SearchBox.Text = this.SearchBox.Text.Remove(_cursorPosition, this.SearchBox.SelectionLength).Insert(_cursorPosition, s);
            }
            else
            {
                if (_cursorPosition > 0 && !char.IsWhiteSpace(this.SearchBox.Text[_cursorPosition - 1]))
                {
                    s = " " + s;
                }

                this.SearchBox.Text = this.SearchBox.Text.Insert(_cursorPosition, s);
            }
            // Moves the caret past what was inserted, so in the example above it goes from 3 to 5.
            _cursorPosition += s.Length;
        }

        private void SavedStringCrossButton_CrossClick(object sender, RoutedEventArgs e)
        {
            //Find the parent, which is the wrappanel
            DependencyObject parent = VisualTreeHelper.GetParent(sender as DependencyObject);
            // Climbs the visual tree from the cross button until it reaches the WrapPanel holding
            // the saved-search items, or runs out of parents.
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
            } while (parent != null && !(parent is WrapPanel));

            if (parent != null)
            {
                var wrapPanel = (WrapPanel)parent;
                CrossButton btn = sender as CrossButton;
                // The item's position among the panel's children is used as the index into the
                // view model's saved strings, so the panel must list them in the same order.
                for (int i = 0; i < wrapPanel.Children.Count; i++)
                {
                    if (wrapPanel.Children[i] == btn.TemplatedParent)
                    {
                        _vm.RemoveCloudSearchStringAt(i);
                        return;
                    }
                }
            }
        }

        private void CloudSessionsGridControl_DoubleClick(object sender, System.EventArgs e)
        {
            var mouseEvent = e as MouseButtonEventArgs;
            var gridControl = sender as DevExpress.Xpf.Grid.GridControl;
            if (mouseEvent != null && gridControl != null)
            {
                // A double click opens a session only when it lands on a data row, not on headers
                // or empty space; the focused row is used as the clicked session.
                var info = ((DevExpress.Xpf.Grid.TableView)gridControl.View).CalcHitInfo(mouseEvent.OriginalSource as DependencyObject);
                if (info.InRow)
                {
                    CloudSession session = gridControl.GetFocusedRow() as CloudSession;

                    if (session != null)
                    {
                        _vm.OpenSession(session.Session);
                    }
                }
            }
        }

        private void CloudSessionsGridControl_FilterChanged(object sender, RoutedEventArgs e)
        {
            // After filtering, the grid's visible row count becomes the count of found sessions
            // shown by the view model.
            _vm.FoundSessionsCount = this.CloudSessionsGridControl.VisibleRowCount;
        }
    }
}
