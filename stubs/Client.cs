// Stand-in for the cache client API: only the members MDCAdminTool calls. It works on the same
// in-memory cluster as the admin snap-in stand-in, through the cluster currently in use.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Caching.Commands;

namespace Microsoft.Data.Caching
{
    /// <summary>The message starts with an error code, as the admin snap-in's errors do.</summary>
    public class DataCacheException : Exception
    {
        internal DataCacheException(int errorCode, string text)
            : base(string.Format("ErrorCode<ERRCClient{0:000}>:{1}", errorCode, text)) { }
    }

    public class DataCacheServerEndpoint
    {
        public DataCacheServerEndpoint(string hostName, int cachePort, string serviceName)
        {
            HostName = hostName;
            CachePort = cachePort;
            ServiceName = serviceName;
        }

        internal string HostName { get; private set; }

        internal int CachePort { get; private set; }

        internal string ServiceName { get; private set; }
    }

    public class DataCacheTag
    {
        private readonly string tag;

        public DataCacheTag(string tag)
        {
            this.tag = tag;
        }

        public override bool Equals(object obj)
        {
            DataCacheTag other = obj as DataCacheTag;
            return other != null && other.tag == tag;
        }

        public override int GetHashCode() => tag.GetHashCode();

        public override string ToString() => tag;
    }

    public class DataCacheFactory
    {
        private readonly DataCacheServerEndpoint[] servers;

        public DataCacheFactory(DataCacheServerEndpoint[] servers)
        {
            this.servers = servers;
        }

        /// <summary>Needs one endpoint naming a running host of the current cluster, and the cache.</summary>
        public DataCache GetCache(string cacheName)
        {
            lock (ClusterState.Sync)
            {
                ClusterState cluster = ClusterState.Current;
                if (cluster == null) throw new DataCacheException(1, "No cache cluster is in use.");

                if (!servers.Select(s => cluster.FindHost(s.HostName, s.CachePort)).Any(h => h != null && h.IsUp))
                {
                    throw new DataCacheException(2, string.Format("No running cache host could be reached at: {0}.",
                        string.Join(", ", servers.Select(s => s.HostName + ":" + s.CachePort))));
                }

                CacheState cache = cluster.FindCache(cacheName);
                if (cache == null) throw new DataCacheException(3, string.Format("The cache '{0}' does not exist.", cacheName));
                return new DataCache(cluster, cache.Name);
            }
        }
    }

    /// <summary>A handle on one named cache. Every call counts as a request on the cache.</summary>
    public class DataCache
    {
        private readonly ClusterState cluster;
        private readonly string name;

        internal DataCache(ClusterState cluster, string name)
        {
            this.cluster = cluster;
            this.name = name;
        }

        /// <summary>Adds to the default region; an existing key throws.</summary>
        public void Add(string key, object value)
        {
            lock (ClusterState.Sync)
            {
                CacheState cache = Begin();
                RegionState region = cache.DefaultRegion;
                if (region.Items.ContainsKey(key))
                {
                    throw new DataCacheException(4, string.Format("The key '{0}' already exists in cache '{1}'.", key, name));
                }
                region.Items.Add(key, new ItemState { Value = value });
            }
        }

        /// <summary>Searches the default region; null (and a miss) when the key is absent.</summary>
        public object Get(string key)
        {
            lock (ClusterState.Sync)
            {
                CacheState cache = Begin();
                ItemState item;
                if (cache.DefaultRegion.Items.TryGetValue(key, out item)) return item.Value;
                cache.MissCount++;
                return null;
            }
        }

        /// <summary>False when the region exists already.</summary>
        public bool CreateRegion(string region, bool evictionOn)
        {
            lock (ClusterState.Sync)
            {
                CacheState cache = Begin();
                if (cache.FindRegion(region) != null) return false;
                RegionState created = new RegionState { Name = region, EvictionOn = evictionOn };
                cache.Regions.Add(created);
                return true;
            }
        }

        /// <summary>False when the region does not exist; its items go with it.</summary>
        public bool RemoveRegion(string region)
        {
            lock (ClusterState.Sync)
            {
                CacheState cache = Begin();
                return cache.Regions.Remove(cache.FindRegion(region));
            }
        }

        /// <summary>The items of the region that carry the tag, as a snapshot.</summary>
        public IEnumerable<KeyValuePair<string, object>> GetObjectsByTag(DataCacheTag tag, string region)
        {
            lock (ClusterState.Sync)
            {
                CacheState cache = Begin();
                RegionState found = cache.FindRegion(region);
                if (found == null)
                {
                    throw new DataCacheException(5, string.Format("The region '{0}' does not exist in cache '{1}'.", region, name));
                }
                return found.Items
                    .Where(i => i.Value.Tags.Contains(tag))
                    .Select(i => new KeyValuePair<string, object>(i.Key, i.Value.Value))
                    .ToList();
            }
        }

        /// <summary>Call with the lock held: finds the cache, checks the cluster runs, counts the request.</summary>
        private CacheState Begin()
        {
            CacheState cache = cluster.FindCache(name);
            if (cache == null) throw new DataCacheException(6, string.Format("The cache '{0}' does not exist any more.", name));
            if (!cluster.AnyHostUp) throw new DataCacheException(7, "No cache host of the cluster is running.");
            cache.RequestCount++;
            return cache;
        }
    }
}
