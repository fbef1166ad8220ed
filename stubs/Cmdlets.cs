// Stand-in for the cache admin snap-in: only the cmdlets and parameters MDCAdminTool sends.
// Every answer is computed from the in-memory cluster of the last Use-CacheCluster.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using Microsoft.Data.Caching.AdminApi;

namespace Microsoft.Data.Caching.Commands
{
    internal sealed class CachingSnapIn : ISnapIn
    {
        private class Cmdlet
        {
            public string[] Parameters;
            public Func<CmdletArgs, List<object>> Run;
        }

        private static readonly string[] HostSettings = { "HostName", "CachePort", "ClusterPortNumber", "CacheSize", "HighWM", "LowWM" };
        private static readonly string[] CacheSettings = { "CacheName", "Secondaries", "NotificationsEnabled", "Eviction", "TTL", "NotExpirable" };

        private static readonly Dictionary<string, Cmdlet> Cmdlets = new Dictionary<string, Cmdlet>(StringComparer.OrdinalIgnoreCase)
        {
            { "Use-CacheCluster", New(UseCacheCluster, "Provider", "ConnectionString") },
            { "Get-CacheHost", New(GetCacheHost) },
            { "Start-CacheCluster", New(StartCacheCluster) },
            { "Stop-CacheCluster", New(StopCacheCluster) },
            { "Get-CacheClusterHealth", New(GetCacheClusterHealth) },
            { "Get-CacheClusterSecurity", New(GetCacheClusterSecurity) },
            { "Set-CacheClusterSecurity", New(SetCacheClusterSecurity, "SecurityMode", "ProtectionLevel") },
            { "Start-CacheHost", New(StartCacheHost, "HostName", "CachePort") },
            { "Stop-CacheHost", New(StopCacheHost, "HostName", "CachePort") },
            { "Get-CacheConfig", New(GetCacheConfig, "HostName", "CachePort", "CacheName") },
            { "Set-CacheConfig", New(SetCacheConfig, HostSettings.Concat(CacheSettings).ToArray()) },
            { "Get-CacheStatistics", New(GetCacheStatistics, "HostName", "CachePort", "CacheName") },
            { "Get-Cache", New(GetCache) },
            { "New-Cache", New(NewCache, CacheSettings) },
            { "Remove-Cache", New(RemoveCache, "CacheName") },
            { "Get-CacheRegion", New(GetCacheRegion, "CacheName") },
        };

        public string Name => "Microsoft.Data.Caching.Commands";

        public bool HasCommand(string name) => Cmdlets.ContainsKey(name);

        public List<object> Invoke(string name, IDictionary<string, object> parameters)
        {
            Cmdlet cmdlet = Cmdlets[name];
            foreach (string parameter in parameters.Keys)
            {
                if (!cmdlet.Parameters.Contains(parameter, StringComparer.OrdinalIgnoreCase))
                {
                    throw new ArgumentException(string.Format(
                        "A parameter cannot be found that matches parameter name '{0}'.", parameter));
                }
            }
            lock (ClusterState.Sync)
            {
                return cmdlet.Run(new CmdletArgs(parameters));
            }
        }

        private static Cmdlet New(Func<CmdletArgs, List<object>> run, params string[] parameters)
        {
            return new Cmdlet { Run = run, Parameters = parameters };
        }

        private static List<object> None() => new List<object>();

        private static List<object> One(object result) => new List<object> { result };

        private static ClusterState Cluster()
        {
            if (ClusterState.Current == null) throw AdminError.Make(1, "No cache cluster is in use: run Use-CacheCluster first.");
            return ClusterState.Current;
        }

        private static HostState FindHost(ClusterState cluster, CmdletArgs a)
        {
            string name = a.Text("HostName");
            int port = a.Int("CachePort");
            HostState host = cluster.FindHost(name, port);
            if (host == null) throw AdminError.Make(10, string.Format("the host {0}:{1} is not part of the cluster.", name, port));
            return host;
        }

        private static CacheState FindCache(ClusterState cluster, CmdletArgs a)
        {
            string name = a.Text("CacheName");
            CacheState cache = cluster.FindCache(name);
            if (cache == null) throw AdminError.Make(20, string.Format("the cache '{0}' does not exist.", name));
            return cache;
        }

        private static AdminError Invalid(string text) => AdminError.Make(30, text);

        // ---- cluster ----

        private static List<object> UseCacheCluster(CmdletArgs a)
        {
            string provider = a.Text("Provider");
            if (!string.Equals(provider, "XML", StringComparison.OrdinalIgnoreCase))
            {
                throw AdminError.Make(4, string.Format("the provider '{0}' is not supported; use XML.", provider));
            }
            ClusterState.Use(a.Text("ConnectionString"));
            return None();
        }

        private static List<object> GetCacheHost(CmdletArgs a)
        {
            return Cluster().Hosts
                .Select(h => (object)new HostInfo { HostName = h.Name, PortNo = h.CachePort, Status = h.Status })
                .ToList();
        }

        private static List<object> StartCacheCluster(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            foreach (HostState host in cluster.Hosts) cluster.SetStatus(host, ServiceStatus.AutoStart);
            return None();
        }

        private static List<object> StopCacheCluster(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            foreach (HostState host in cluster.Hosts) cluster.SetStatus(host, ServiceStatus.Down);
            return None();
        }

        private static List<object> GetCacheClusterHealth(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            List<object> results = new List<object>();
            foreach (HostState host in cluster.Hosts)
            {
                List<RegionState> held = cluster.Caches
                    .SelectMany(c => c.AllRegions)
                    .Where(r => r.HostName == host.Name)
                    .ToList();
                results.Add(new HostHealth
                {
                    HostName = host.Name,
                    CachePort = host.CachePort,
                    Status = host.Status,
                    CacheCount = host.IsUp ? cluster.Caches.Count : 0,
                    RegionCount = held.Count(r => !r.IsDefault),
                    ItemCount = held.Sum(r => (long)r.Items.Count)
                });
            }
            return results;
        }

        private static List<object> GetCacheClusterSecurity(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            return One(new ClusterSecurity { SecurityMode = cluster.SecurityMode, ProtectionLevel = cluster.ProtectionLevel });
        }

        private static List<object> SetCacheClusterSecurity(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            string mode = ClusterState.Canonical(a.Text("SecurityMode"), ClusterState.SecurityModes);
            if (mode == null) throw Invalid("SecurityMode must be None or Transport.");
            string level = cluster.ProtectionLevel;
            if (a.Has("ProtectionLevel"))
            {
                level = ClusterState.Canonical(a.Text("ProtectionLevel"), ClusterState.ProtectionLevels);
                if (level == null) throw Invalid("ProtectionLevel must be None, Sign or EncryptAndSign.");
            }
            cluster.SecurityMode = mode;
            cluster.ProtectionLevel = level;
            return None();
        }

        // ---- hosts ----

        private static List<object> StartCacheHost(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            cluster.SetStatus(FindHost(cluster, a), ServiceStatus.ManualStart);
            return None();
        }

        private static List<object> StopCacheHost(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            cluster.SetStatus(FindHost(cluster, a), ServiceStatus.Down);
            return None();
        }

        private static List<object> GetCacheConfig(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            if (a.Has("CacheName"))
            {
                a.OnlyFrom("CacheName");
                CacheState cache = FindCache(cluster, a);
                return One(new CacheConfig
                {
                    CacheName = cache.Name,
                    EvictionType = cache.EvictionType,
                    IsExpirable = cache.IsExpirable,
                    NotificationsEnabled = cache.NotificationsEnabled,
                    Secondaries = cache.Secondaries,
                    TTL = cache.Ttl,
                    Type = "Partitioned"
                });
            }

            a.OnlyFrom("HostName", "CachePort");
            HostState host = FindHost(cluster, a);
            return One(new HostConfig
            {
                HostName = host.Name,
                CachePort = host.CachePort,
                ClusterPort = host.ClusterPort,
                HighWatermark = host.HighWatermark,
                LowWatermark = host.LowWatermark,
                IsQuorumHost = host.IsQuorumHost,
                ServiceName = host.ServiceName,
                Size = host.Size
            });
        }

        private static List<object> SetCacheConfig(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            if (a.Has("CacheName"))
            {
                a.OnlyFrom(CacheSettings);
                ApplyCacheSettings(FindCache(cluster, a), a);
                return None();
            }

            a.OnlyFrom(HostSettings);
            string name = a.Text("HostName");
            HostState host = cluster.FindHost(name);
            if (host == null) throw AdminError.Make(10, string.Format("the host {0} is not part of the cluster.", name));

            int cachePort = a.Has("CachePort") ? a.Int("CachePort") : host.CachePort;
            int clusterPort = a.Has("ClusterPortNumber") ? a.Int("ClusterPortNumber") : host.ClusterPort;
            long size = a.Has("CacheSize") ? a.Long("CacheSize") : host.Size;
            long high = a.Has("HighWM") ? a.Long("HighWM") : host.HighWatermark;
            long low = a.Has("LowWM") ? a.Long("LowWM") : host.LowWatermark;
            if (cachePort < 1 || cachePort > 65535 || clusterPort < 1 || clusterPort > 65535) throw Invalid("ports must be between 1 and 65535.");
            if (cachePort == clusterPort) throw Invalid("the cache port and the cluster port must differ.");
            if (size <= 0) throw Invalid("CacheSize must be more than 0.");
            if (low < 0 || high > 100 || low > high) throw Invalid("the watermarks must satisfy 0 <= LowWM <= HighWM <= 100.");

            host.CachePort = cachePort;
            host.ClusterPort = clusterPort;
            host.Size = size;
            host.HighWatermark = high;
            host.LowWatermark = low;
            return None();
        }

        /// <summary>Sets the cache settings given in a; all are checked before any is changed.</summary>
        private static void ApplyCacheSettings(CacheState cache, CmdletArgs a)
        {
            int secondaries = a.Has("Secondaries") ? a.Int("Secondaries") : cache.Secondaries;
            string eviction = a.Has("Eviction") ? ClusterState.Canonical(a.Text("Eviction"), ClusterState.EvictionTypes) : cache.EvictionType;
            long ttl = a.Has("TTL") ? a.Long("TTL") : cache.Ttl;
            bool notifications = a.Has("NotificationsEnabled") ? a.Bool("NotificationsEnabled") : cache.NotificationsEnabled;
            bool expirable = a.Has("NotExpirable") ? !a.Bool("NotExpirable") : cache.IsExpirable;
            if (secondaries < 0 || secondaries > 1) throw Invalid("Secondaries must be 0 or 1.");
            if (eviction == null) throw Invalid("Eviction must be None or LRU.");
            if (ttl <= 0) throw Invalid("TTL must be more than 0 minutes.");

            cache.Secondaries = secondaries;
            cache.EvictionType = eviction;
            cache.Ttl = ttl;
            cache.NotificationsEnabled = notifications;
            cache.IsExpirable = expirable;
        }

        private static List<object> GetCacheStatistics(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            if (a.Has("CacheName"))
            {
                a.OnlyFrom("CacheName");
                CacheState cache = FindCache(cluster, a);
                return One(new NamedCacheStats
                {
                    ItemCount = cache.ItemCount,
                    MissCount = cache.MissCount,
                    RegionCount = cache.Regions.Count,
                    RequestCount = cache.RequestCount,
                    Size = cache.Size
                });
            }

            a.OnlyFrom("HostName", "CachePort");
            HostState host = FindHost(cluster, a);
            if (!host.IsUp) throw AdminError.Make(11, string.Format("the host {0}:{1} is not running.", host.Name, host.CachePort));
            return One(new HostCacheStats
            {
                ItemCount = cluster.Caches.Sum(c => c.ItemCount),
                MissCount = cluster.Caches.Sum(c => c.MissCount),
                NamedCacheCount = cluster.Caches.Count,
                RegionCount = cluster.Caches.Sum(c => (long)c.Regions.Count),
                RequestCount = cluster.Caches.Sum(c => c.RequestCount),
                Size = cluster.Caches.Sum(c => c.Size)
            });
        }

        // ---- caches ----

        private static List<object> GetCache(CmdletArgs a)
        {
            return Cluster().Caches.Select(c => (object)new CacheInfo { CacheName = c.Name }).ToList();
        }

        private static List<object> NewCache(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            string name = a.Text("CacheName");
            if (cluster.FindCache(name) != null) throw AdminError.Make(21, string.Format("the cache '{0}' already exists.", name));

            CacheState cache = new CacheState { Name = name, EvictionType = "LRU", Ttl = 10, IsExpirable = true };
            ApplyCacheSettings(cache, a);
            cluster.AddCache(cache);
            return None();
        }

        private static List<object> RemoveCache(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            cluster.Caches.Remove(FindCache(cluster, a));
            return None();
        }

        private static List<object> GetCacheRegion(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            CacheState cache = FindCache(cluster, a);
            List<object> results = new List<object>();
            foreach (RegionState region in cache.Regions)
            {
                HostState host = cluster.FindHost(region.HostName);
                results.Add(new RegionInfo { RegionName = region.Name, Role = "Primary", PortNo = host == null ? 0 : host.CachePort });
            }
            return results;
        }
    }

    /// <summary>The parameters of one command, by name (ignoring case), with conversions.</summary>
    internal sealed class CmdletArgs
    {
        private readonly IDictionary<string, object> values;

        public CmdletArgs(IDictionary<string, object> values)
        {
            this.values = values;
        }

        public bool Has(string name) => values.ContainsKey(name);

        public string Text(string name)
        {
            string text = System.Convert.ToString(Get(name), CultureInfo.InvariantCulture);
            if (text.Trim().Length == 0)
            {
                throw new ArgumentException(string.Format("Cannot bind argument to parameter '{0}' because it is an empty string.", name));
            }
            return text;
        }

        public int Int(string name) => Convert(name, v => System.Convert.ToInt32(v, CultureInfo.InvariantCulture));

        public long Long(string name) => Convert(name, v => System.Convert.ToInt64(v, CultureInfo.InvariantCulture));

        public bool Bool(string name) => Convert(name, v => System.Convert.ToBoolean(v, CultureInfo.InvariantCulture));

        /// <summary>Throws when a parameter outside the given set was passed.</summary>
        public void OnlyFrom(params string[] set)
        {
            if (values.Keys.Any(k => !set.Contains(k, StringComparer.OrdinalIgnoreCase)))
            {
                throw new ArgumentException("Parameter set cannot be resolved using the specified named parameters.");
            }
        }

        private object Get(string name)
        {
            object value;
            if (!values.TryGetValue(name, out value) || value == null)
            {
                throw new ArgumentException(string.Format(
                    "Cannot process command because of one or more missing mandatory parameters: {0}.", name));
            }
            return value;
        }

        private T Convert<T>(string name, Func<object, T> convert)
        {
            object value = Get(name);
            try
            {
                return convert(value);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                throw new ArgumentException(string.Format(
                    "Cannot bind parameter '{0}'. Cannot convert value \"{1}\" to type \"{2}\".", name, value, typeof(T).FullName));
            }
        }
    }
}
