/*
 * Returns true to a multi-binding only when the first value is a non-empty Guid and the second is
 * an ObservableCollection of ImportItem with at least one entry; otherwise it returns false.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.UI.SessionBrowserModule.Converters
{
    public class ImportFinishStepConditionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The values array must hold at least two entries, or indexing throws; a first value
            // that isn't a Guid, including null, becomes Guid.Empty and fails the check like an
            // unset id.
            Guid sessionID = values[0] is Guid ? (Guid)values[0] : default(Guid);
            var importItems = values[1] as ObservableCollection<ImportItem>;

            if (sessionID != Guid.Empty && importItems != null && importItems.Any())
            {
                return true;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
