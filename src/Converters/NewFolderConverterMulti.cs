/*
 * Returns true only when the first value is a count of one, the second is a tree node holding
 * directory data, and the third is not a boolean true.
 */
using System;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using Brimerel.MIP.UI.App.WpfUI.Common.Models;

namespace Brimerel.MIP.UI.SessionBrowserModule.Converters
{
  public class NewFolderConverterMulti :IMultiValueConverter
  {
    public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // A first value that is not an int counts as zero, which forces false.
      var count = value[0] is int ? (int)value[0] : 0;
      var node = value[1] as TreeListNode;

      // Only a boolean true in the third value blocks the result; null or any other type lets the
      // check continue.
      if (!(value[2] is bool && (bool)value[2]) && count == 1 && node != null)
      {
        var data = node.Content as DirectoryData;
        if (data != null && data.IsDirectory)
        {
          return true;
        }
      }
      return false;
    }


    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
