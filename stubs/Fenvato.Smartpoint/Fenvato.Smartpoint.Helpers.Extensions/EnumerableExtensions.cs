// Stand-in for the host's collection extension methods.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fenvato.Smartpoint.Helpers.Extensions
{
    public static class EnumerableExtensions
    {
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IEnumerable<T> items) => new ReadOnlyCollection<T>(items.ToList());
    }
}
