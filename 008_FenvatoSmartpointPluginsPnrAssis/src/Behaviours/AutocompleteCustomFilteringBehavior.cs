using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Fenvato.Smartpoint.Common;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Behaviours
{
    /// <summary>
    /// The method FindMatchingItems is not asynchronous, and in fact will block if fed enough tasks.
	/// To prevent this UI behaviour block, it is wrapped in an asynchronous task.
	/// 
	/// This resolves two simultaneous issues:
	/// 
	/// 1) Filters each Autocomplete control synchronously.
	/// 2) In Assisting PCC version 12.0, a background thread with priority BackgroundNormal 
	///    is blocking the UI thread. This thread priority is too high for rendering tasks 
	///    to take place, and hence the UI will not respond.
	/// </summary>
	public class AutocompleteCustomFilteringBehavior : FilteringBehavior
    {
        /// <summary>
        /// Static, so one lock is shared by every instance: only one filter call runs at a time
        /// across all autocomplete controls, and later calls wait their turn.
        /// </summary>
        private static readonly object Padlock = new object();

        public override IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            Task<IEnumerable<object>> task = Task< IEnumerable<object> >.Factory.StartNew(() =>
            {
                lock(Padlock)
                    return base.FindMatchingItems(searchText, items, escapedItems, textSearchPath, textSearchMode);
            });
            task.WaitWithPumping();
            // If the base filtering throws, Result rethrows it wrapped in an AggregateException.
            return task.Result;
        }
    }
}
