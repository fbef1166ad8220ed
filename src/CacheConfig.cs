/*
 * Holds one cache's settings in plain settable properties and renders them as a single readable
 * line through ToString; no member checks or changes any value it is given.
 */
namespace MDCAdminTool
{
    /// <summary>
    /// A cache's configuration as Get-CacheConfig returns it.
    /// </summary>
    public class CacheConfig
    {
        public string CacheName { get; set; }
        public string EvictionType { get; set; }
        public bool IsExpirable { get; set; }
        public bool NotificationsEnabled { get; set; }
        public int Secondaries { get; set; }
        public long TTL { get; set; }
        public string Type { get; set; }

        public override string ToString()
        {
            // Type is printed before eviction and TTL, an order that differs from the order the
            // properties are declared in.
            return string.Format("Cache {0}: Type {1}, Eviction {2}, TTL {3}, Expirable {4}, Notifications {5}, Secondaries {6}",
                CacheName, Type, EvictionType, TTL, IsExpirable, NotificationsEnabled, Secondaries);
        }
    }
}
