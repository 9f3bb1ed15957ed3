/*
 * Filters a bound ObservableCollection of DirectoryData down to the entries whose IsDirectory flag
 * is set, and returns them in a new collection in source order.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Brimerel.MIP.UI.App.WpfUI.Common.Models;

namespace Brimerel.MIP.UI.SessionBrowserModule.Converters
{
    public class ShowOnlySessionDirectoriesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sessionDirs = value as ObservableCollection<DirectoryData>;
            // A fresh collection is built on every call, so null, wrong-typed or empty input
            // yields an empty collection rather than null, and items added to the source later
            // don't appear in it until the binding converts again.
            var directories = new ObservableCollection<DirectoryData>();
            if (sessionDirs != null)
            {
                if (sessionDirs.Count > 0)
                {
                    var selectedDirectories = sessionDirs.Where(session => session.IsDirectory);

                    foreach (var selectedDir in selectedDirectories)
                    {
                        directories.Add(selectedDir);
                    }
                }
            }

            return directories;
        }

        /// <summary>
        /// Only one-way binding is supported; converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
