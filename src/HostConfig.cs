/*
 * Holds one cache host's settings in plain settable properties and renders them as a single
 * readable line through ToString, without checking any value.
 */
namespace MDCAdminTool
{
    /// <summary>
    /// A cache host's configuration as Get-CacheConfig returns it.
    /// </summary>
    public class HostConfig
    {
        public string HostName { get; set; }
        public long HighWatermark { get; set; }
        public long LowWatermark { get; set; }
        public bool IsQuorumHost { get; set; }
        public int CachePort { get; set; }
        public int ClusterPort { get; set; }
        public string ServiceName { get; set; }
        public long Size { get; set; }

        public override string ToString()
        {
            // The cache port is joined to the name as host:port, and the watermarks print high
            // first, so HighWatermark 90 and LowWatermark 70 appear as 90/70.
            return string.Format("Host {0}:{1}: Cluster port {2}, Size {3}, Watermarks {4}/{5}, Quorum host {6}, Service {7}",
                HostName, CachePort, ClusterPort, Size, HighWatermark, LowWatermark, IsQuorumHost, ServiceName);
        }
    }
}
