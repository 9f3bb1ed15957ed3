// Stand-in for DevExpress.Xpf.Grid: a grid that shows its rows in a WPF DataGrid (its TableView),
// keeps the rows whose text holds every word of the view's search string, and keeps a bound list of its selected rows.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Grid
{
    public interface IChildNodesSelector
    {
        IEnumerable SelectChildren(object item);
    }

    public class TreeListNode
    {
        public object Content { get; set; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
    }

    public class TableViewHitInfo
    {
        public bool InRow { get; set; }
    }

    public class TableView : DataGrid
    {
        public static readonly DependencyProperty SearchStringProperty = DependencyProperty.Register(
            "SearchString", typeof(string), typeof(TableView), new PropertyMetadata(null, (d, e) => ((TableView)d).Grid?.Refresh(true)));

        public TableView()
        {
            AutoGenerateColumns = true;
            IsReadOnly = true;
        }

        public string SearchString
        {
            get { return (string)GetValue(SearchStringProperty); }
            set { SetValue(SearchStringProperty, value); }
        }

        internal GridControl Grid { get; set; }

        public TableViewHitInfo CalcHitInfo(DependencyObject element)
        {
            while (element != null && !(element is DataGridRow))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            // Only InRow is filled in, by walking up the visual or logical tree to a DataGridRow.
            // DevExpress's TableViewHitInfo also reports the row handle and column under the
            // element.
            return new TableViewHitInfo { InRow = element != null };
        }
    }

    public class GridControl : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(GridControl), new PropertyMetadata(null, (d, e) => ((GridControl)d).Refresh(false)));

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            "SelectedItems", typeof(IList), typeof(GridControl), new PropertyMetadata(null, OnSelectedItemsChanged));

        private bool _syncingSelection;

        public event RoutedEventHandler FilterChanged;

        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public TableView View
        {
            get { return Content as TableView; }
            set
            {
                Content = value;
                value.Grid = this;
                value.SelectionChanged += (s, e) => CopySelectionToList();
                Refresh(false);
            }
        }

        public int VisibleRowCount
        {
            get { return View == null ? 0 : View.Items.Count; }
        }

        public object GetFocusedRow()
        {
            return View == null ? null : View.SelectedItem;
        }

        /// <summary>Shows the rows that hold every word of the search string; raises FilterChanged when the search string changed.</summary>
        internal void Refresh(bool searchChanged)
        {
            if (View == null)
            {
                return;
            }
            if (View.ItemsSource != ItemsSource)
            {
                View.ItemsSource = ItemsSource;
            }
            string[] words = (View.SearchString ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            View.Items.Filter = words.Length == 0 ? null : new Predicate<object>(row =>
            {
                string text = RowText(row);
                return words.All(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
            });
            CopyListToSelection();
            if (searchChanged)
            {
                FilterChanged?.Invoke(this, new RoutedEventArgs());
            }
        }

        private static string RowText(object row)
        {
            return string.Join(" ", row.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.GetValue(row)));
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridControl)d;
            if (e.OldValue is INotifyCollectionChanged oldList)
            {
                oldList.CollectionChanged -= grid.OnSelectedListChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newList)
            {
                newList.CollectionChanged += grid.OnSelectedListChanged;
            }
            grid.CopyListToSelection();
        }

        private void OnSelectedListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CopyListToSelection();
        }

        private void CopyListToSelection()
        {
            if (_syncingSelection || View == null || SelectedItems == null)
            {
                return;
            }
            _syncingSelection = true;
            View.SelectedItems.Clear();
            foreach (object item in SelectedItems)
            {
                View.SelectedItems.Add(item);
            }
            _syncingSelection = false;
        }

        private void CopySelectionToList()
        {
            if (!_syncingSelection && SelectedItems != null)
            {
                _syncingSelection = true;
                SelectedItems.Clear();
                foreach (object item in View.SelectedItems)
                {
                    SelectedItems.Add(item);
                }
                _syncingSelection = false;
            }
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
        }
    }
}
