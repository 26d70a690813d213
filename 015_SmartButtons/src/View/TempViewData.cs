/*
 * Supplies fixed sample data for views: a list of message tuples with two flags each, and one
 * tuple of three flags with an integer array.
 */
using System;
using System.Collections.Generic;

namespace SmartButtons.View
{
    public static class TempViewData
    {
        /// <summary>
        /// Each access builds a new list, so callers can change it without affecting later reads.
        /// </summary>
        public static List<Tuple<string, bool,bool>> Notifications => new List<Tuple<string, bool,bool>>()
            {
                new Tuple<string, bool, bool>("Please use promotional commission! 5% on BUD-PAR route, 2% on any other route. ", false, false),
                new Tuple<string, bool, bool>("Warning ico testttttttt!", true, true),
                new Tuple<string,bool, bool>("Please enter APIS data! Click on the 'Name' in the PNR view and follow instructions.", true, false)
            };

        public static Tuple<bool, bool, bool, int[]> SsrsVal => new Tuple<bool, bool, bool, int[]>(true, true, true, new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
    }
}
