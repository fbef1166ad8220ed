/*
 * Represents one cache host and drives it through caching PowerShell cmdlets run by the inherited
 * Invoke. The constructor stores HostName and CachePort in Params, lists the caches, and reads the
 * host configuration into observable properties. Start, Stop and SaveConfig run a cmdlet and then
 * refresh Status through the owning cluster, which happens only once Cluster is set. Cache
 * creation and removal go through New-Cache and Remove-Cache and then rebuild CacheNames; each
 * entry is a new MdcCache that opens its own runspace and loads its own config and regions. Static
 * converters turn cmdlet output objects into stats and config models, which the output log also
 * uses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Management.Automation;
using Microsoft.Data.Caching.AdminApi;
using Microsoft.Data.Caching.Commands;
using MDCAdminTool.Classes;

namespace MDCAdminTool
{
    public class CacheHost : PowerShellBase<CacheCluster, MdcCache>
    {
        #region Member Variables

        private string _ServiceName;
        private Collection<string> _Regions;
        private Collection<MdcCache> _CacheNames;
        private bool _IsOpen;
        private bool _IsQuorumHost;
        private CacheCluster _Cluster;
        private int _CachePort;
        private int _ClusterPort;
        private long _HighWM;
        private long _LowWM;
        private long _Size;
        private HostCacheStats _HostCacheStats;

        #endregion

        #region Property

        public Collection<string> Regions
        {
            get { return _Regions; }
            set { _Regions = value; OnPropertyChanged("Regions"); }
        }

        public Collection<MdcCache> CacheNames
        {
            get { return _CacheNames; }
            set { _CacheNames = value; OnPropertyChanged("CacheNames"); }
        }

        public bool IsOpen
        {
            get { return _IsOpen; }
            set { _IsOpen = value; OnPropertyChanged("IsOpen"); }
        }

        public CacheCluster Cluster
        {
            get { return _Cluster; }
            set { _Cluster = value; OnPropertyChanged("Cluster"); }
        }

        public int CachePort
        {
            get { return _CachePort; }
            set { _CachePort = value; OnPropertyChanged("CachePort"); }
        }

        public int ClusterPort
        {
            get { return _ClusterPort; }
            set { _ClusterPort = value; OnPropertyChanged("ClusterPort"); }
        }

        public long HighWm
        {
            get { return _HighWM; }
            set { _HighWM = value; OnPropertyChanged("HighWm"); }
        }

        public long LowWm
        {
            get { return _LowWM; }
            set { _LowWM = value; OnPropertyChanged("LowWm"); }
        }

        public long Size
        {
            get { return _Size; }
            set { _Size = value; OnPropertyChanged("Size"); }
        }

        public string ServiceName
        {
            get { return _ServiceName; }
            set { _ServiceName = value; OnPropertyChanged("ServiceName"); }
        }

        public bool IsQuorumHost
        {
            get { return _IsQuorumHost; }
            set { _IsQuorumHost = value; OnPropertyChanged("IsQuorumHost"); }
        }

        public HostCacheStats HostCacheStats
        {
            get { return _HostCacheStats; }
            set { _HostCacheStats = value; OnPropertyChanged("HostCacheStats"); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Params is built once here from the constructor arguments, and every host cmdlet call
        /// uses it. LoadConfig later overwrites Name and CachePort from the cmdlet result, but
        /// Params keeps the original values.
        /// </summary>
        public CacheHost(string hostName, int cachePort)
        {
            Type = CacheType.CacheHost;
            Name = hostName;
            CachePort = cachePort;

            Params = new Dictionary<string, object>
            { 
                { "HostName",Name }, 
                { "CachePort", CachePort }
            };

            GetCacheNames();
            LoadConfig();
        }

        /// <summary>
        /// Cluster is set only after the chained constructor, so LoadConfig there does not update
        /// the status. Status comes from hostInfo instead.
        /// </summary>
        public CacheHost(HostInfo hostInfo, CacheCluster cluster)
            : this(hostInfo.HostName, hostInfo.PortNo)
        {
            this.Cluster = cluster;
            this.Status = hostInfo.Status;
        }
        #endregion

        #region Public Method

        public override void LoadConfig()
        {
            try
            {
                Collection<PSObject> result = Invoke("Get-CacheConfig", this.Params);
                // A null result means Invoke failed and has already logged the error. Both null
                // and empty leave every property unchanged.
                if (result == null || result.Count == 0) return;

                var r = result[0].Properties;
                // Direct casts throw when a property is missing or has another runtime type. The
                // catch below logs the message, and properties assigned before the failing one
                // keep their new values.
                CachePort = (int)r["CachePort"].Value;
                ClusterPort = (int)r["ClusterPort"].Value;
                HighWm = (long)r["HighWatermark"].Value;
                Name = (string)r["HostName"].Value;
                IsQuorumHost = (bool)r["IsQuorumHost"].Value;
                LowWm = (long)r["LowWatermark"].Value;
                ServiceName = (string)r["ServiceName"].Value;
                Size = (long)r["Size"].Value;
                UpdateStatus();
            }
            catch (System.Exception e)
            {
                AddResultToLog(e.Message);
            }
        }

        public override void SaveConfig()
        {
            // These parameter names differ from Params and from the Get-CacheConfig properties
            // (ClusterPortNumber, CacheSize, HighWM, LowWM), so each value is mapped by hand. A
            // failure inside Invoke is logged there, and UpdateStatus still runs.
            Dictionary<string, object> commands = new Dictionary<string, object>
            { 
                {"HostName",this.Name}, 
                {"CachePort", this.CachePort},
                {"ClusterPortNumber",this.ClusterPort},
                {"CacheSize",this.Size},
                {"HighWM",this.HighWm},
                {"LowWM",this.LowWm}
            };

            Invoke("Set-CacheConfig", commands);
            UpdateStatus();
        }

        public override void Start()
        {
            Invoke("Start-CacheHost", this.Params);
            UpdateStatus();

        }

        public override void Stop()
        {
            // After stopping, CacheNames is rebuilt from a fresh Get-Cache call.
            Invoke("Stop-CacheHost", this.Params);
            UpdateStatus();
            GetCacheNames();
        }

        /// <summary>
        /// Declared without override, so it hides CacheEntityBase.Restart. Only a call through a
        /// CacheHost reference runs this version, which adds an UpdateStatus after each step. Stop
        /// and Start already update status themselves, so the status is read four times.
        /// </summary>
        public void Restart()
        {
            Stop();
            UpdateStatus();
            Start();
            UpdateStatus();
        }

        /// <summary>
        /// Get-CacheStatistics uses the host Params, and only the first converted entry is kept.
        /// After a failed or empty call, the previous HostCacheStats is returned unchanged (null
        /// before the first success).
        /// </summary>
        public override CacheStats LoadStatistics()
        {
            Collection<PSObject> result = Invoke("Get-CacheStatistics", this.Params);
            Collection<HostCacheStats> hostCacheStats = BuildHostCacheStats(result);
            if (hostCacheStats != null && hostCacheStats.Count > 0) this.HostCacheStats = hostCacheStats[0];

            return this.HostCacheStats;
        }

        /// <summary>
        /// Constructing the MdcCache already runs Get-CacheConfig and Get-CacheRegion for a cache
        /// that New-Cache has not yet created. Invoke logs their errors instead of throwing them.
        /// </summary>
        public void Add(string name)
        {
            MdcCache c = new MdcCache(this, name);
            Add(c);
        }

        public override void Add(MdcCache cache)
        {
            // New-Cache takes the cache settings from InitNewCacheParam, not from the host Params.
            // The GetCacheNames refresh then replaces CacheNames with newly built MdcCache objects
            // rather than adding the one passed in.
            Invoke("New-Cache", InitNewCacheParam(cache));
            GetCacheNames(); // Get-Cache
        }

        public override void Add(CacheEntityBase item)
        {
            // Items that are not MdcCache are ignored without error.
            if (item is MdcCache)
                Add(item as MdcCache);
        }

        /// <summary>
        /// notExpirable is inverted here and inverted back in the MdcCache constructor: passing
        /// true gives isExpirable false and then NotExpirable true.
        /// </summary>
        public void AddCacheName(string cacheName, bool isHighAvailability, bool notificationsEnabled, Eviction eviction, int Ttl, bool notExpirable)
        {
            MdcCache cache = new MdcCache(this, cacheName, notificationsEnabled, isHighAvailability, eviction, Ttl, !notExpirable);
            Add(cache);
        }

        public override void Remove(MdcCache cache)
        {
            Remove(cache as CacheEntityBase);
        }

        /// <summary>
        /// Any entity is accepted. Only its Name is sent to Remove-Cache, and LoadChildren then
        /// rebuilds CacheNames.
        /// </summary>
        public override void Remove(CacheEntityBase item)
        {
            var commands = new Dictionary<string, object> { { "CacheName", item.Name } };
            Invoke("Remove-Cache", commands);
            LoadChildren();
        }

        /// <summary>
        /// A null input, as from a failed Invoke, gives an empty collection, never null.
        /// </summary>
        internal static Collection<HostCacheStats> BuildHostCacheStats(Collection<PSObject> r)
        {
            Collection<HostCacheStats> hostCacheStats = new Collection<HostCacheStats>();

            if (r != null)
            {
                foreach (PSObject o in r)
                {
                    hostCacheStats.Add(ConvertPSObjectToHostCacheStats(o));
                }
            }
            return hostCacheStats;
        }

        /// <summary>
        /// Every property is cast directly, so a missing property or a different numeric type
        /// throws here. When called from InsertResultToOutput, that exception is caught by Invoke.
        /// </summary>
        internal static HostCacheStats ConvertPSObjectToHostCacheStats(PSObject o)
        {
            return new HostCacheStats
            {
                ItemCount = (long)o.Properties["ItemCount"].Value,
                MissCount = (long)o.Properties["MissCount"].Value,
                NamedCacheCount = (long)o.Properties["NamedCacheCount"].Value,
                RegionCount = (long)o.Properties["RegionCount"].Value,
                RequestCount = (long)o.Properties["RequestCount"].Value,
                Size = (long)o.Properties["Size"].Value

            };
        }

        internal static HostConfig ConvertPSObjectToHostConfig(PSObject o)
        {
            return new HostConfig
            {
                HostName = (string)o.Properties["HostName"].Value,
                HighWatermark = (long)o.Properties["HighWatermark"].Value,
                LowWatermark = (long)o.Properties["LowWatermark"].Value,
                IsQuorumHost = (bool)o.Properties["IsQuorumHost"].Value,
                CachePort = (int)o.Properties["CachePort"].Value,
                ClusterPort = (int)o.Properties["ClusterPort"].Value,
                ServiceName = (string)o.Properties["ServiceName"].Value,
                Size = (long)o.Properties["Size"].Value
            };
        }

        /// <summary>
        /// A null result leaves CacheNames as it was, while an empty result sets it to an empty
        /// collection. Get-Cache runs without the host parameters, and each returned CacheInfo
        /// becomes an MdcCache that runs its own Get-CacheConfig and Get-CacheRegion calls in its
        /// constructor.
        /// </summary>
        public void GetCacheNames()
        {
            var results = Invoke("Get-Cache");
            Collection<MdcCache> cacheNames = new Collection<MdcCache>();
            if (results == null) return;

            foreach (PSObject r in results)
            {
                if (r.BaseObject is CacheInfo)
                {
                    cacheNames.Add(new MdcCache(this, r.BaseObject as CacheInfo));
                }
            }
            CacheNames = cacheNames;
        }

        public override void LoadChildren()
        {
            GetCacheNames();
        }
        /// <summary>
        /// Reloads every host of the cluster to read one status. It matches by Name only. First
        /// throws InvalidOperationException when no host matches, and Start, Stop and SaveConfig do
        /// not catch it. Does nothing while the host has no cluster.
        /// </summary>
        private void UpdateStatus()
        {
            if (Cluster == null) return;
            Cluster.LoadCacheHosts();
            Status = (from cch in Cluster.Hosts
                      where cch.Name == Name
                      select cch
                            ).First().Status;
        }

        /// <summary>
        /// Secondaries is sent as a number: IsHighAvailability true gives 1 and false gives 0. TTL
        /// and the other settings are taken from the MdcCache as they stand.
        /// </summary>
        private Dictionary<string, object> InitNewCacheParam(MdcCache cache)
        {
            return new Dictionary<string, object>
            { 
                { "CacheName",cache.Name }, 
                { "Secondaries",cache.IsHighAvailability?1:0},
                { "NotificationsEnabled",cache.NotificationsEnabled},
                { "Eviction",cache.Eviction},
                { "TTL",cache.TTL},
                { "NotExpirable",cache.NotExpirable}
            };
        }

        #endregion
    }
}
