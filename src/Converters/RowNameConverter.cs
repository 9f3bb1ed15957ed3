/*
 * Turns a bound value into row-name text: DirectoryData gives its Directory, a collection of one
 * tree node gives that node's directory, and other collection sizes give the multi-source label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;
using Brimerel.MIP.UI.SessionBrowserModule.Resources;

namespace Brimerel.MIP.UI.SessionBrowserModule.Converters
{
  public class RowNameConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value == null)
      {
        return string.Empty;
      }

      var data = value as DirectoryData;
      if (data != null)
      {
        return data.Directory;
      }

      // Any value that is neither null nor DirectoryData must be an IEnumerable<object>, or this
      // cast throws.
      var nodes = new List<object>((IEnumerable<object>)value);
      // An empty collection also takes the else branch and returns the multi-source label.
      if (nodes.Count == 1)
      {
        var node = nodes.FirstOrDefault() as TreeListNode;
        if (node != null)
        {
          data = node.Content as DirectoryData;
          if (data != null)
          {
            return data.Directory;
          }
        }
      }
      else
      {
        return SessionBrowser.DragDropMultiSourcesText;
      }
      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return string.Empty;
    }
  }
}
