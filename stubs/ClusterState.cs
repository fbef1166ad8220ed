// Stand-in for the cache cluster itself: the in-memory state that the snap-in stand-in and the
// client API stand-in share. It is loaded from a cluster file and never written back to it.
using System;
using System.Collections.Generic;
using System.Globalization;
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
        public bool IsDefault;       // the hidden region that keys added without a region go to
        public bool EvictionOn;
        public string HostName;      // the host holding it; null while no host could take it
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
        public RegionState DefaultRegion = new RegionState { Name = "", IsDefault = true, EvictionOn = true };
        public List<RegionState> Regions = new List<RegionState>();   // named regions only

        public IEnumerable<RegionState> AllRegions => new[] { DefaultRegion }.Concat(Regions);

        public RegionState FindRegion(string name) => Regions.FirstOrDefault(r => r.Name == name);

        public long ItemCount => AllRegions.Sum(r => (long)r.Items.Count);

        /// <summary>A byte estimate: two bytes per character of keys and values.</summary>
        public long Size => AllRegions.SelectMany(r => r.Items).Sum(i => i.Key.Length * 2L + ValueSize(i.Value.Value));

        private static long ValueSize(object value)
        {
            if (value == null) return 0;
            if (value is string) return ((string)value).Length * 2;
            if (value is byte[]) return ((byte[])value).Length;
            if (value.GetType().IsPrimitive) return 8;
            return Convert.ToString(value, CultureInfo.InvariantCulture).Length * 2;
        }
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

        public static ClusterState Use(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) throw AdminError.Make(2, "no cluster file was given.");
            string fullPath;
            try { fullPath = Path.GetFullPath(path); }
            catch (Exception e) { throw AdminError.Make(2, string.Format("the cluster file path '{0}' is not valid: {1}", path, e.Message)); }

            ClusterState state;
            if (!Loaded.TryGetValue(fullPath, out state))
            {
                if (!File.Exists(fullPath))
                {
                    throw AdminError.Make(2, string.Format("the cluster file '{0}' was not found.", fullPath));
                }
                state = Load(fullPath);
                Loaded[fullPath] = state;
            }
            Current = state;
            return state;
        }

        // Host and cache names are matched ignoring case.
        public HostState FindHost(string name) => Hosts.FirstOrDefault(h => Same(h.Name, name));

        public HostState FindHost(string name, int cachePort) => Hosts.FirstOrDefault(h => Same(h.Name, name) && h.CachePort == cachePort);

        public CacheState FindCache(string name) => Caches.FirstOrDefault(c => Same(c.Name, name));

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public bool AnyHostUp => Hosts.Any(h => h.IsUp);

        public int RegionsOn(HostState host) => Caches.Sum(c => c.AllRegions.Count(r => r.HostName == host.Name));

        /// <summary>The running host holding the fewest regions; null when none runs.</summary>
        public HostState PickHost() => Hosts.Where(h => h.IsUp).OrderBy(RegionsOn).FirstOrDefault();

        /// <summary>Gives a region a running host if it has none.</summary>
        public void Place(RegionState region)
        {
            if (region.HostName != null) return;
            HostState host = PickHost();
            region.HostName = host == null ? null : host.Name;
        }

        public void AddCache(CacheState cache)
        {
            Caches.Add(cache);
            Place(cache.DefaultRegion);
        }

        /// <summary>
        /// When a host goes down, each region it held moves to another running host if its cache
        /// keeps a secondary copy; otherwise its items are lost (a named region disappears). When
        /// the last host goes down the request counters start again from zero.
        /// </summary>
        public void SetStatus(HostState host, ServiceStatus status)
        {
            bool wasUp = host.IsUp;
            host.Status = status;
            if (!wasUp || host.IsUp) return;

            foreach (CacheState cache in Caches)
            {
                foreach (RegionState region in cache.AllRegions.ToList())
                {
                    if (region.HostName != host.Name) continue;
                    HostState other = PickHost();
                    region.HostName = other == null ? null : other.Name;
                    if (other != null && cache.Secondaries > 0) continue;
                    region.Items.Clear();
                    if (!region.IsDefault) cache.Regions.Remove(region);
                }
            }

            if (AnyHostUp) return;
            foreach (CacheState cache in Caches)
            {
                cache.RequestCount = 0;
                cache.MissCount = 0;
            }
        }

        /// <summary>Returns the allowed spelling of value (matched ignoring case), or null.</summary>
        public static string Canonical(string value, string[] allowed) => allowed.FirstOrDefault(a => Same(a, value));

        private static ClusterState Load(string fullPath)
        {
            try
            {
                XElement root = XDocument.Load(fullPath).Root;
                if (root == null || root.Name.LocalName != "cluster") throw new FormatException("the root element must be <cluster>.");

                ClusterState state = new ClusterState();
                XElement security = root.Element("security");
                if (security != null)
                {
                    state.SecurityMode = Choice(security, "mode", SecurityModes);
                    state.ProtectionLevel = Choice(security, "protectionLevel", ProtectionLevels);
                }

                foreach (XElement e in root.Elements("hosts").Elements("host"))
                {
                    HostState host = new HostState
                    {
                        Name = Attr(e, "name"),
                        CachePort = (int)Number(e, "cachePort"),
                        ClusterPort = (int)Number(e, "clusterPort"),
                        Size = Number(e, "size"),
                        HighWatermark = Number(e, "highWatermark"),
                        LowWatermark = Number(e, "lowWatermark"),
                        IsQuorumHost = Flag(e, "quorumHost"),
                        ServiceName = Attr(e, "serviceName"),
                        Status = ServiceStatus.AutoStart
                    };
                    if (e.Attribute("status") != null)
                    {
                        string[] names = Enum.GetNames(typeof(ServiceStatus));
                        host.Status = (ServiceStatus)Enum.Parse(typeof(ServiceStatus), Choice(e, "status", names));
                    }
                    if (state.FindHost(host.Name) != null) throw new FormatException("host '" + host.Name + "' is listed twice.");
                    state.Hosts.Add(host);
                }
                if (state.Hosts.Count == 0) throw new FormatException("the cluster has no <host>.");

                foreach (XElement e in root.Elements("caches").Elements("cache"))
                {
                    string name = Attr(e, "name");
                    if (state.FindCache(name) != null) throw new FormatException("cache '" + name + "' is listed twice.");
                    state.AddCache(new CacheState
                    {
                        Name = name,
                        EvictionType = Choice(e, "eviction", EvictionTypes),
                        Ttl = Number(e, "ttl"),
                        IsExpirable = Flag(e, "expirable"),
                        NotificationsEnabled = Flag(e, "notifications"),
                        Secondaries = (int)Number(e, "secondaries")
                    });
                }
                return state;
            }
            catch (Exception e)
            {
                throw AdminError.Make(3, string.Format("the cluster file '{0}' could not be read: {1}", fullPath, e.Message));
            }
        }

        private static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            if (a == null || a.Value.Trim().Length == 0)
            {
                throw new FormatException(string.Format("<{0}> needs the attribute '{1}'.", e.Name.LocalName, name));
            }
            return a.Value.Trim();
        }

        private static long Number(XElement e, string name)
        {
            long value;
            if (!long.TryParse(Attr(e, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 0)
            {
                throw new FormatException(string.Format("'{0}' of <{1}> must be a whole number of 0 or more.", name, e.Name.LocalName));
            }
            return value;
        }

        private static bool Flag(XElement e, string name)
        {
            bool value;
            if (!bool.TryParse(Attr(e, name), out value))
            {
                throw new FormatException(string.Format("'{0}' of <{1}> must be true or false.", name, e.Name.LocalName));
            }
            return value;
        }

        private static string Choice(XElement e, string name, string[] allowed)
        {
            string value = Canonical(Attr(e, name), allowed);
            if (value == null)
            {
                throw new FormatException(string.Format("'{0}' of <{1}> must be one of: {2}.", name, e.Name.LocalName, string.Join(", ", allowed)));
            }
            return value;
        }
    }

    /// <summary>Errors of the admin commands: the message starts with an error code.</summary>
    internal class AdminError : Exception
    {
        private AdminError(string message) : base(message) { }

        public static AdminError Make(int code, string text) => new AdminError(string.Format("ErrorCode<ERRCAdmin{0:000}>:{1}", code, text));
    }
}
