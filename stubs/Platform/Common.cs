// Stand-in for the platform's common helpers (Brimerel.MIP.Platform.Common).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Brimerel.MIP.Platform.Common
{
    public enum LogLevel
    {
        HIGH,
        Error
    }

    public static class EnumerableExtensions
    {
        public static ObservableCollection<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
