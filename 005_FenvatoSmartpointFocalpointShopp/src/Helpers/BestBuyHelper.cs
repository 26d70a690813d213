/*
 * Stores one best-buy flight shop option and its air segments on a lazily created shared instance.
 * Both properties are plain get/set state with no locking, so every caller of Instance reads
 * whatever was last assigned.
 */
using System.Collections.ObjectModel;
using Fenvato.Smartpoint.CommonLibrary.Shopping;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.SPPro.Common.Helpers
{
    public class BestBuyHelper
    {
        private static readonly object padlock = new object();
        private static volatile BestBuyHelper instance;

        public static BestBuyHelper Instance
        {
            get
            {
                // The outer null test skips the lock once the instance exists. The inner test
                // stops two threads that both saw null from each creating an instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new BestBuyHelper();
                        }
                    }
                }
                return instance;
            }
        }

        public FlightShopOption BestBuyShopOption { get; set; }

        public Collection<AirSegment> BestBuyOptionSegments { get; set; }

    }
}
