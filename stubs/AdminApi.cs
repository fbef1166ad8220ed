// Stand-in for the cache admin API types: only the members MDCAdminTool uses.
namespace Microsoft.Data.Caching.AdminApi
{
    /// <summary>AutoStart: started with the cluster; ManualStart: started alone by Start-CacheHost.</summary>
    public enum ServiceStatus
    {
        Down,
        AutoStart,
        ManualStart
    }

    public class CacheInfo
    {
        public string CacheName { get; set; }

        public override string ToString() => "Cache " + CacheName;
    }

    public class HostInfo
    {
        public string HostName { get; set; }

        public int PortNo { get; set; }

        public ServiceStatus Status { get; set; }

        public override string ToString() => string.Format("Host {0}:{1} {2}", HostName, PortNo, Status);
    }
}
