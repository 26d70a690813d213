// Stand-in for the host's collection helpers.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenvato.Smartpoint.CommonLibrary.ExtensionMethods
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) => new ObservableCollection<T>(items);
    }
}
