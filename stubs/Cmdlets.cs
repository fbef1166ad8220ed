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
                // A parameter name must be given in full here, ignoring case, and an unknown one
                // throws ArgumentException; PowerShell itself also binds any unambiguous prefix of
                // a parameter name and reports binding failures as ParameterBindingException.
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
            foreach (HostState host in Cluster().Hosts) host.Status = ServiceStatus.AutoStart;
            return None();
        }

        private static List<object> StopCacheCluster(CmdletArgs a)
        {
            foreach (HostState host in Cluster().Hosts) host.Status = ServiceStatus.Down;
            return None();
        }

        private static List<object> GetCacheClusterHealth(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            return cluster.Hosts
                .Select(h => (object)new HostHealth { HostName = h.Name, CachePort = h.CachePort, Status = h.Status, CacheCount = h.IsUp ? cluster.Caches.Count : 0 })
                .ToList();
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
            string level = ClusterState.Canonical(a.Text("ProtectionLevel"), ClusterState.ProtectionLevels);
            if (level == null) throw Invalid("ProtectionLevel must be None, Sign or EncryptAndSign.");
            cluster.SecurityMode = mode;
            cluster.ProtectionLevel = level;
            return None();
        }

        // ---- hosts ----

        private static List<object> StartCacheHost(CmdletArgs a)
        {
            FindHost(Cluster(), a).Status = ServiceStatus.ManualStart;
            return None();
        }

        private static List<object> StopCacheHost(CmdletArgs a)
        {
            FindHost(Cluster(), a).Status = ServiceStatus.Down;
            return None();
        }

        private static List<object> GetCacheConfig(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            if (a.Has("CacheName"))
            {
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
                ApplyCacheSettings(FindCache(cluster, a), a);
                return None();
            }

            string name = a.Text("HostName");
            HostState host = cluster.FindHost(name);
            if (host == null) throw AdminError.Make(10, string.Format("the host {0} is not part of the cluster.", name));

            host.CachePort = a.Int("CachePort");
            host.ClusterPort = a.Int("ClusterPortNumber");
            host.Size = a.Long("CacheSize");
            host.HighWatermark = a.Long("HighWM");
            host.LowWatermark = a.Long("LowWM");
            return None();
        }

        /// <summary>Secondaries comes as a count or as a flag; Eviction as the program's enum.</summary>
        private static void ApplyCacheSettings(CacheState cache, CmdletArgs a)
        {
            string eviction = ClusterState.Canonical(a.Text("Eviction"), ClusterState.EvictionTypes);
            if (eviction == null) throw Invalid("Eviction must be None or LRU.");
            cache.EvictionType = eviction;
            cache.Secondaries = a.Int("Secondaries");
            cache.Ttl = a.Long("TTL");
            cache.NotificationsEnabled = a.Bool("NotificationsEnabled");
            cache.IsExpirable = !a.Bool("NotExpirable");
        }

        private static List<object> GetCacheStatistics(CmdletArgs a)
        {
            ClusterState cluster = Cluster();
            if (a.Has("CacheName"))
            {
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

            CacheState cache = new CacheState { Name = name };
            ApplyCacheSettings(cache, a);
            cluster.Caches.Add(cache);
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
            HostState host = cluster.Hosts.FirstOrDefault(h => h.IsUp);
            return cache.Regions
                .Select(r => (object)new RegionInfo { RegionName = r.Name, Role = "Primary", PortNo = host == null ? 0 : host.CachePort })
                .ToList();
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

        public string Text(string name) => Convert.ToString(Get(name), CultureInfo.InvariantCulture);

        public int Int(string name) => Convert.ToInt32(Get(name), CultureInfo.InvariantCulture);

        public long Long(string name) => Convert.ToInt64(Get(name), CultureInfo.InvariantCulture);

        public bool Bool(string name) => Convert.ToBoolean(Get(name), CultureInfo.InvariantCulture);

        private object Get(string name)
        {
            object value;
            if (!values.TryGetValue(name, out value) || value == null)
            {
                // A missing or null value is found only when a cmdlet reads it, so earlier steps
                // of that cmdlet have already run; PowerShell checks mandatory parameters while
                // binding, before the cmdlet starts, and throws ParameterBindingException.
                throw new ArgumentException(string.Format(
                    "Cannot process command because of one or more missing mandatory parameters: {0}.", name));
            }
            return value;
        }
    }
}
