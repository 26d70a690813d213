/*
 * Pairs a low-cost fare search result with the local time it was stored; the time is fixed at
 * construction, while the value can be replaced.
 */
using System;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models
{
    public class ShopDataCacheItem
    {
        public ShopDataCacheItem(LowCostFareSearch value)
        {
            this.AddedDateTime = DateTime.Now;
            this.Value = value;
        }

        public DateTime AddedDateTime { get; }

        public LowCostFareSearch Value { get; set; }
    }
}
