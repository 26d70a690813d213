// Stand-in for the host's enterprise extensions: the Galileo list form of numbers (1-3.5.7-9).
using System.Collections.Generic;
using System.Linq;

namespace Fenvato.Smartpoint.Enterprise.Extensions
{
    public static class Extensions
    {
        public static string GetGalileoFormatFromListOfNumbers(List<int> numbers)
        {
            var ranges = new List<List<int>>();
            foreach (int number in numbers)
            {
                if (ranges.Count > 0 && ranges.Last().Last() + 1 == number)
                {
                    ranges.Last().Add(number);
                }
                else
                {
                    ranges.Add(new List<int> { number });
                }
            }
            return string.Join(".", ranges.Select(r => r.Count == 1 ? r[0].ToString() : r[0] + "-" + r.Last()));
        }
    }
}
