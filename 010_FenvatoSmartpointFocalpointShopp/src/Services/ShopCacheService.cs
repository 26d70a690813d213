/*
 * Keeps a process-wide cache of fare search requests keyed by string. The cache is held in a
 * dictionary and saved as a single JSON entry inside a zip file under the user's local application
 * data folder. The constructor loads that file, GetCachedData reads entries, and AddToCache purges
 * expired entries, inserts the new one and starts a background save. A save serializes the
 * dictionary under cacheLock, dropping entries until the serialized size fits the configured
 * limit, and then writes the zip outside the lock. The isSaving and isPendingSave flags let
 * several additions made during one save be written by further passes of the same background task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Properties;
using Fenvato.TravelData.ContentBroker.Helpers.Serialization;
using Fenvato.TravelData.Search;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Services
{
    /// <summary>
    /// Service class that implements cache functionality for Shop and Rail Fare Search
    /// </summary>
    public class ShopCacheService
    {
        private const string ConfigurationDirectory = @"Fenvato\0170.00.FocalpointShopping.Module.ContentBroker\";
        private const string ShopDataCacheFile = "ShopDataCache.zip";
        /// <summary>
        /// Compression level 3 on SharpZipLib's 0 to 9 scale. ZipBufferChunkSize is the size in
        /// bytes of the buffer used to copy data when reading and writing the zip entry.
        /// </summary>
        private const short ZipCompressLevel = 3;
        private const string ShopDataCacheContent = "ShopDataCache.json";
        private const string ZipFileExtension = ".zip";
        private const short ZipBufferChunkSize = 4096;

        private static readonly object padlock = new object();
        private static volatile ShopCacheService instance;

        /// <summary>
        /// The in-memory cache. It can be null if the constructor failed before loading, in which
        /// case GetCachedData reloads it.
        /// </summary>
        private Dictionary<string, ShopDataCacheItem> shopDataCache;
        /// <summary>
        /// The maximum serialized size in bytes, and the entry lifetime in seconds as compared in
        /// RemoveExpiredItems.
        /// </summary>
        private long shopDataCacheSize;
        private int shopDataCacheLifeTime;

        private string cacheFileName;
        private string cacheFilePath;

        /// <summary>
        /// isSaving is true while a background save task runs. isPendingSave marks changes not yet
        /// written, and the running task checks it again after each write.
        /// </summary>
        private bool isSaving;
        private bool isPendingSave;

        /// <summary>
        /// Guards shopDataCache; padlock only guards creation of the singleton.
        /// </summary>
        private readonly object cacheLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ShopCacheService"/> class.
        /// </summary>
        private ShopCacheService()
        {
            try
            {
                this.cacheFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ConfigurationDirectory);
                this.cacheFileName = Path.Combine(this.cacheFilePath, ShopDataCacheFile);
                this.CreateCacheFolder();
                this.shopDataCacheLifeTime = Properties.Settings.Default.ShopDataCacheLifeTime;
                // The setting is in megabytes: a value of 5 gives 5 * 1024 * 1024 = 5,242,880
                // bytes.
                this.shopDataCacheSize = Properties.Settings.Default.ShopDataCacheSize * (int)Math.Pow(1024, 2);
                if (this.shopDataCache == null)
                {
                    this.LoadStoredCache();
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged rather than thrown, so the singleton is still created,
                // possibly with a null cache.
                LogHelper.Instance.LogError(ex, string.Format("ERROR while creating ShopCacheService cache class: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Singleton
        /// </summary>
        public static ShopCacheService Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new ShopCacheService();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// GetCachedData
        /// </summary>
        /// <param name="cacheKey">cacheKey</param>
        /// <returns />
        public LowCostFareSearch GetCachedData(string cacheKey)
        {
            lock (this.cacheLock)
            {
                // Reloads from disk if the cache is null. A key that is not present returns null.
                if (this.shopDataCache == null)
                {
                    this.LoadStoredCache();
                }

                ShopDataCacheItem searchItem = null;
                if (this.shopDataCache.ContainsKey(cacheKey))
                {
                    searchItem = this.shopDataCache[cacheKey];
                }

                return searchItem?.Value;
            }
        }

        /// <summary>
        /// ResetShopDataCache
        /// </summary>
        /// <returns />
        public bool ResetShopDataCache()
        {
            try
            {
                // Deletes the file first, then empties the dictionary under the lock. Any
                // exception is logged as a warning and the method returns false.
                if (File.Exists(this.cacheFileName))
                {
                    FileInfo cacheFile = new FileInfo(this.cacheFileName);
                    cacheFile.Delete();
                }

                lock (this.cacheLock)
                {
                    this.shopDataCache.Clear();
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogWarning(string.Format("ERROR while resetting ShopCacheService: {0}", ex.Message));
                return false;
            }
        }

        /// <summary>
        /// AddToCache
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="shopRequest">shopRequest</param>
        public void AddToCache(string key, LowCostFareSearch shopRequest)
        {
            lock (this.cacheLock)
            {
                // Null or empty keys and keys already present are ignored, so the first request
                // stored under a key is the one kept. Expired entries are purged before each
                // insert, and the save is started while the lock is still held.
                if (!string.IsNullOrEmpty(key) && !this.shopDataCache.ContainsKey(key))
                {
                    this.RemoveExpiredItems();
                    this.shopDataCache.Add(key, new ShopDataCacheItem(shopRequest));
                    this.isPendingSave = true;
                    this.SaveShopDataCacheFileAsync();
                }
            }
        }

        #region Cache Methods

        /// <summary>
        /// LoadStoredCache
        /// </summary>
        private void LoadStoredCache()
        {
            // Starts from an empty dictionary, so a missing file, a name that does not end in
            // .zip, or a zip without the JSON entry all leave the cache empty.
            this.shopDataCache = new Dictionary<string, ShopDataCacheItem>();
            if (File.Exists(this.cacheFileName) && this.cacheFileName.EndsWith(ZipFileExtension, true, System.Globalization.CultureInfo.InvariantCulture))
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    using (FileStream fileStream = File.OpenRead(this.cacheFileName))
                    {
                        using (ZipFile zipFile = new ZipFile(fileStream))
                        {
                            ZipEntry entry = zipFile.GetEntry(ShopDataCacheContent);
                            if (entry == null)
                            {
                                LogHelper.Instance.LogWarning(string.Format("{0} not found in zip file", ShopDataCacheContent));
                                return;
                            }

                            byte[] buffer = new byte[ZipBufferChunkSize];
                            using (Stream stream = zipFile.GetInputStream(entry))
                            {
                                // The entry is decompressed into memory in 4096-byte chunks. The
                                // position is then reset to zero before deserializing, because the
                                // copy leaves it at the end of the stream.
                                StreamUtils.Copy(stream, memory, buffer);
                            }

                            memory.Position = 0;
                            this.shopDataCache = SerializerHelper.Instance.DeserializeToType<Dictionary<string, ShopDataCacheItem>>(memory);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SaveShopDataCacheFile
        /// </summary>
        private void SaveShopDataCacheFile()
        {
            MemoryStream cacheStream;
            // Only serialization and trimming happen under the lock. The slower file write below
            // runs without it, so reads and additions are not held up by disk I/O.
            lock (this.cacheLock)
            {
                cacheStream = this.CheckCacheMaxSizeAndGetStream();
            }

            this.CreateCacheFolder();
            this.CreateCacheFile();
            byte[] buffer = cacheStream.ToArray();
            // File.Create replaces whatever the file held before. The uncompressed length is set
            // on the entry before PutNextEntry.
            using (FileStream fileStream = File.Create(this.cacheFileName))
            {
                using (ZipOutputStream zipStream = new ZipOutputStream(fileStream))
                {
                    zipStream.SetLevel(ZipCompressLevel);
                    ZipEntry entry = new ZipEntry(ShopDataCacheContent);
                    entry.DateTime = DateTime.Now;
                    entry.Size = buffer.Length;
                    zipStream.PutNextEntry(entry);
                    byte[] chunkBuffer = new byte[ZipBufferChunkSize];

                    using (MemoryStream cacheMemory = new MemoryStream(buffer))
                    {
                        StreamUtils.Copy(cacheMemory, zipStream, chunkBuffer);
                    }

                    zipStream.CloseEntry();
                }
            }
        }

        /// <summary>
        /// RemoveExpiredItems
        /// </summary>
        private void RemoveExpiredItems()
        {
            if (this.shopDataCache != null && this.shopDataCache.Any())
            {
                // For example, with a lifetime of 3600, an entry added 7200 seconds ago exceeds it
                // and is removed. ToArray takes a snapshot, so removing entries does not change
                // the dictionary while it is being enumerated.
                var expiredItems = this.shopDataCache.Where(x => (DateTime.Now - x.Value.AddedDateTime).TotalSeconds > this.shopDataCacheLifeTime).ToArray();
                foreach (var item in expiredItems)
                {
                    this.shopDataCache.Remove(item.Key);
                }
            }
        }

        /// <summary>
        /// SaveShopDataCacheFileAsync
        /// </summary>
        private void SaveShopDataCacheFileAsync()
        {
            // A task is started only when none is running and changes are waiting. The loop clears
            // the flag before each write, so an AddToCache call during a write sets it again and
            // causes another pass. The continuation logs any fault and clears both flags.
            if (!this.isSaving && this.isPendingSave)
            {
                this.CreateCacheFile();

                this.isSaving = true;
                Task.Factory.StartNew(() =>
                {
                    while (this.isPendingSave)
                    {
                        this.isPendingSave = false;
                        this.SaveShopDataCacheFile();
                    }
                }).ContinueWith(r =>
                {
                    if (r.IsFaulted == true)
                    {
                        LogHelper.Instance.LogError(r.Exception, string.Format("ERROR while updating ShopCacheService cache file: {0}", r.Exception.Message));
                    }

                    this.isSaving = false;
                    this.isPendingSave = false;
                });
            }
        }

        /// <summary>
        /// CreateCacheFile
        /// </summary>
        private void CreateCacheFile()
        {
            try
            {
                if (!File.Exists(this.cacheFileName))
                {
                    // Creates an empty placeholder file when none exists and closes the handle at
                    // once, so later File.Create calls can open the file. Errors are only logged.
                    File.Create(this.cacheFileName).Close();
                    File.SetCreationTime(this.cacheFileName, DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogError(ex, string.Format("ERROR trying to create ShopCacheService cache file: {0}", ex.Message));
            }
        }

        /// <summary>
        /// CreateCacheFolder
        /// </summary>
        private void CreateCacheFolder()
        {
            if (!Directory.Exists(this.cacheFilePath))
            {
                Directory.CreateDirectory(this.cacheFilePath);
            }
        }

        /// <summary>
        /// CheckCacheMaxSizeAndGetStream
        /// </summary>
        /// <returns />
        private MemoryStream CheckCacheMaxSizeAndGetStream()
        {
            var memoryStream = new MemoryStream();
            SerializerHelper.Instance.SerializeToStream(memoryStream, this.shopDataCache);
            // Each pass drops one entry and serializes again, until the stream fits the limit.
            // Entries are removed from the live dictionary, so trimming also shrinks the in-memory
            // cache. For example, with a 1 MB limit and a 1.2 MB stream, entries are dropped one
            // at a time until the stream is at or below 1,048,576 bytes.
            while (memoryStream.ToArray().Length > this.shopDataCacheSize)
            {
                this.RemoveFirstCacheItem();
                memoryStream = new MemoryStream();
                SerializerHelper.Instance.SerializeToStream(memoryStream, this.shopDataCache);
            }

            return memoryStream;
        }

        /// <summary>
        /// RemoveFirstCacheItem
        /// </summary>
        private void RemoveFirstCacheItem()
        {
            // Rebuilds the dictionary without the entry that enumeration yields first. The caller
            // holds cacheLock.
            var items = this.shopDataCache.ToList();
            items.Remove(items.First());
            this.shopDataCache.Clear();
            items.ForEach(r => this.shopDataCache.Add(r.Key, r.Value));
        }

        #endregion Cache Methods
    }
}
