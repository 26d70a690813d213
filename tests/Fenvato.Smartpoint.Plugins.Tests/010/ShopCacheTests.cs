/*
 * Checks the module's cache of shop requests across sessions and its expiry of old entries. Each
 * test points XDG_DATA_HOME at a fresh temporary folder; Dispose puts back the previous value,
 * resets the shared lifetime setting and deletes the folder. NewSession creates a new
 * ShopCacheService through Activator with non-public constructors allowed, so a second instance
 * must read what the first saved instead of sharing its memory.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using Fenvato.TravelData.Search;
using Xunit;
using ModuleSettings = Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties.Settings;

namespace Fenvato.Smartpoint.Plugins.Tests.Part010
{
    /// <summary>The module's cache of shop requests (a zip in the agent's local application data).</summary>
    public class ShopCacheTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps runs from sharing one cache folder.
        /// </summary>
        private readonly string dataHome = Path.Combine(Path.GetTempPath(), "shopcache-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved before the constructor changes it, so Dispose can restore the runner's value; a
        /// null value removes the variable again.
        /// </summary>
        private readonly string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ShopCacheTests()
        {
            StandInHost.Reset();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
            // The expiry test sets the lifetime to -1 on the shared settings object, so 900 is put
            // back for every later test.
            ModuleSettings.Default.ShopDataCacheLifeTime = 900;
            // The module saves its zip in the background: the folder goes once the save is done.
            for (int attempt = 0; attempt < 50 && Directory.Exists(dataHome); attempt++)
            {
                try
                {
                    // Deleting throws IOException while the file is still held; 50 tries 100 ms
                    // apart allow about five seconds.
                    Directory.Delete(dataHome, true);
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>The cache of a new session of the module (the host started again).</summary>
        private static ShopCacheService NewSession() => (ShopCacheService)Activator.CreateInstance(typeof(ShopCacheService), true);

        private static LowCostFareSearch Request(string origin) => new LowCostFareSearch
        {
            Routing = new Collection<AirAvailabilitySearch> { new AirAvailabilitySearch { Origin = new IataLocation { Code = origin }, DepartureDate = new DateTime(2027, 1, 12) } }
        };

        [Fact]
        public void RequestCachedInOneSessionIsReadBackFromTheZipByTheNext()
        {
            NewSession().AddToCache("KEY1", Request("QQS"));

            LowCostFareSearch cached = null;
            // Polls up to 200 times at 100 ms, about 20 seconds, until a fresh session reads KEY1;
            // a read that throws counts as not ready yet.
            for (int attempt = 0; attempt < 200 && cached == null; attempt++)
            {
                Thread.Sleep(100);
                try
                {
                    cached = NewSession().GetCachedData("KEY1");
                }
                catch (Exception)
                {
                    // the first session is still writing the zip
                }
            }

            Assert.Equal("QQS", cached.Routing[0].Origin.Code);
            Assert.Equal(new DateTime(2027, 1, 12), cached.Routing[0].DepartureDate);
        }

        [Fact]
        public void ExpiredRequestsLeaveTheCacheWhenTheNextIsAdded()
        {
            // With a lifetime of -1 each entry is already expired when the next one is added, so
            // KEY1 is gone while KEY2, added last, can still be read.
            ModuleSettings.Default.ShopDataCacheLifeTime = -1;
            ShopCacheService cache = NewSession();

            cache.AddToCache("KEY1", Request("QQS"));
            cache.AddToCache("KEY2", Request("XPG"));

            Assert.Null(cache.GetCachedData("KEY1"));
            Assert.Equal("XPG", cache.GetCachedData("KEY2").Routing[0].Origin.Code);
        }
    }
}
