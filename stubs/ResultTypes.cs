// Stand-in for the result types of the cache admin snap-in: only the properties MDCAdminTool reads.
using Microsoft.Data.Caching.AdminApi;

namespace Microsoft.Data.Caching.Commands
{
    public class HostConfig
    {
        public string HostName { get; set; }
        public int CachePort { get; set; }
        public int ClusterPort { get; set; }
        public long HighWatermark { get; set; }
        public long LowWatermark { get; set; }
        public bool IsQuorumHost { get; set; }
        public string ServiceName { get; set; }
        public long Size { get; set; }
    }

    public class CacheConfig
    {
        public string CacheName { get; set; }
        public string EvictionType { get; set; }
        public bool IsExpirable { get; set; }
        public bool NotificationsEnabled { get; set; }
        public int Secondaries { get; set; }
        public long TTL { get; set; }
        public string Type { get; set; }
    }

    public class HostCacheStats
    {
        public long ItemCount { get; set; }
        public long MissCount { get; set; }
        public long NamedCacheCount { get; set; }
        public long RegionCount { get; set; }
        public long RequestCount { get; set; }
        public long Size { get; set; }
    }

    public class NamedCacheStats
    {
        public long ItemCount { get; set; }
        public long MissCount { get; set; }
        public long RegionCount { get; set; }
        public long RequestCount { get; set; }
        public long Size { get; set; }
    }

    public class RegionInfo
    {
        public string RegionName { get; set; }
        public string Role { get; set; }
        public int PortNo { get; set; }

        public override string ToString() => string.Format("Region {0}: {1} on port {2}", RegionName, Role, PortNo);
    }

    /// <summary>One per host: what Get-CacheClusterHealth reports.</summary>
    public class HostHealth
    {
        public string HostName { get; set; }
        public int CachePort { get; set; }
        public ServiceStatus Status { get; set; }
        public int CacheCount { get; set; }     // caches the host serves (all of them while it runs)

        public override string ToString()
        {
            return string.Format("Health {0}:{1} {2}: serves {3} caches", HostName, CachePort, Status, CacheCount);
        }
    }

    public class ClusterSecurity
    {
        public string SecurityMode { get; set; }
        public string ProtectionLevel { get; set; }

        public override string ToString()
        {
            return string.Format("Security: mode {0}, protection level {1}", SecurityMode, ProtectionLevel);
        }
    }
}
