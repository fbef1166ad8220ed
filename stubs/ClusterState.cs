// Stand-in for the cache cluster itself: the in-memory state that the snap-in stand-in and the
// client API stand-in share. It is loaded from a cluster file and never written back to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Data.Caching.AdminApi;

namespace Microsoft.Data.Caching.Commands
{
    internal class HostState
    {
        public string Name;
        public int CachePort;
        public int ClusterPort;
        public long Size;            // MB
        public long HighWatermark;   // percent of Size
        public long LowWatermark;    // percent of Size
        public bool IsQuorumHost;
        public string ServiceName;
        public ServiceStatus Status;

        public bool IsUp => Status != ServiceStatus.Down;
    }

    internal class ItemState
    {
        public object Value;
        public List<DataCacheTag> Tags = new List<DataCacheTag>();
    }

    internal class RegionState
    {
        public string Name;
        public bool EvictionOn;
        public Dictionary<string, ItemState> Items = new Dictionary<string, ItemState>(StringComparer.Ordinal);
    }

    internal class CacheState
    {
        public string Name;
        public string EvictionType;
        public bool IsExpirable;
        public bool NotificationsEnabled;
        public int Secondaries;
        public long Ttl;             // minutes
        public long RequestCount;
        public long MissCount;
        public RegionState DefaultRegion = new RegionState { Name = "", EvictionOn = true };   // keys added without a region
        public List<RegionState> Regions = new List<RegionState>();   // named regions only

        public IEnumerable<RegionState> AllRegions => new[] { DefaultRegion }.Concat(Regions);

        public RegionState FindRegion(string name) => Regions.FirstOrDefault(r => r.Name == name);

        public long ItemCount => AllRegions.Sum(r => (long)r.Items.Count);

        /// <summary>A byte estimate: two bytes per character of keys and values.</summary>
        public long Size => AllRegions.SelectMany(r => r.Items).Sum(i => (i.Key.Length + Convert.ToString(i.Value.Value).Length) * 2L);
    }

    internal class ClusterState
    {
        /// <summary>The one lock around all cluster state, taken by cmdlets and client calls.</summary>
        public static readonly object Sync = new object();

        public static readonly string[] EvictionTypes = { "None", "LRU" };
        public static readonly string[] SecurityModes = { "None", "Transport" };
        public static readonly string[] ProtectionLevels = { "None", "Sign", "EncryptAndSign" };

        // Cluster files already loaded, by full path, so that using a file again keeps its state.
        private static readonly Dictionary<string, ClusterState> Loaded =
            new Dictionary<string, ClusterState>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The cluster named by the last Use-CacheCluster; null before any.</summary>
        public static ClusterState Current;

        public List<HostState> Hosts = new List<HostState>();
        public List<CacheState> Caches = new List<CacheState>();
        public string SecurityMode = "None";
        public string ProtectionLevel = "None";

        public static void Use(string path)
        {
            string fullPath = Path.GetFullPath(path);
            ClusterState state;
            if (!Loaded.TryGetValue(fullPath, out state))
            {
                if (!File.Exists(fullPath)) throw AdminError.Make(2, string.Format("the cluster file '{0}' was not found.", fullPath));
                state = Load(fullPath);
                Loaded[fullPath] = state;
            }
            Current = state;
        }

        // Host and cache names are matched ignoring case.
        public HostState FindHost(string name) => Hosts.FirstOrDefault(h => Same(h.Name, name));

        public HostState FindHost(string name, int cachePort) => Hosts.FirstOrDefault(h => Same(h.Name, name) && h.CachePort == cachePort);

        public CacheState FindCache(string name) => Caches.FirstOrDefault(c => Same(c.Name, name));

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public bool AnyHostUp => Hosts.Any(h => h.IsUp);

        /// <summary>Returns the allowed spelling of value (matched ignoring case), or null.</summary>
        public static string Canonical(string value, string[] allowed) => allowed.FirstOrDefault(a => Same(a, value));

        private static ClusterState Load(string fullPath)
        {
            try
            {
                XElement root = XDocument.Load(fullPath).Root;
                ClusterState state = new ClusterState();
                XElement security = root.Element("security");
                if (security != null)
                {
                    state.SecurityMode = (string)security.Attribute("mode");
                    state.ProtectionLevel = (string)security.Attribute("protectionLevel");
                }
                foreach (XElement e in root.Elements("hosts").Elements("host"))
                {
                    state.Hosts.Add(new HostState
                    {
                        Name = (string)e.Attribute("name"),
                        CachePort = (int)e.Attribute("cachePort"),
                        ClusterPort = (int)e.Attribute("clusterPort"),
                        Size = (long)e.Attribute("size"),
                        HighWatermark = (long)e.Attribute("highWatermark"),
                        LowWatermark = (long)e.Attribute("lowWatermark"),
                        IsQuorumHost = (bool)e.Attribute("quorumHost"),
                        ServiceName = (string)e.Attribute("serviceName"),
                        Status = (ServiceStatus)Enum.Parse(typeof(ServiceStatus), (string)e.Attribute("status") ?? "AutoStart")
                    });
                }
                foreach (XElement e in root.Elements("caches").Elements("cache"))
                {
                    CacheState cache = new CacheState
                    {
                        Name = (string)e.Attribute("name"),
                        EvictionType = Canonical((string)e.Attribute("eviction"), EvictionTypes),
                        Ttl = (long)e.Attribute("ttl"),
                        IsExpirable = (bool)e.Attribute("expirable"),
                        NotificationsEnabled = (bool)e.Attribute("notifications"),
                        Secondaries = (int)e.Attribute("secondaries")
                    };
                    foreach (XElement r in e.Elements("region"))
                    {
                        RegionState region = new RegionState { Name = (string)r.Attribute("name") };
                        foreach (XElement i in r.Elements("item"))
                        {
                            region.Items.Add((string)i.Attribute("key"), new ItemState
                            {
                                Value = (string)i.Attribute("value"),
                                Tags = i.Elements("tag").Select(t => new DataCacheTag(t.Value)).ToList()
                            });
                        }
                        cache.Regions.Add(region);
                    }
                    state.Caches.Add(cache);
                }
                return state;
            }
            catch (Exception e)
            {
                throw AdminError.Make(3, string.Format("the cluster file '{0}' could not be read: {1}", fullPath, e.Message));
            }
        }
    }

    /// <summary>Errors of the admin commands: the message starts with an error code.</summary>
    internal class AdminError : Exception
    {
        private AdminError(string message) : base(message) { }

        public static AdminError Make(int code, string text) => new AdminError(string.Format("ErrorCode<ERRCAdmin{0:000}>:{1}", code, text));
    }
}
