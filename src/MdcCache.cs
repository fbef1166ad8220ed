/*
 * Represents one named cache below a CacheHost. The constructors store the cache name in Params,
 * then read its settings with Get-CacheConfig and its regions with Get-CacheRegion. Settings are
 * written back with Set-CacheConfig. Regions are created and removed through a DataCache obtained
 * from CacheClientFactory rather than a cmdlet, and each change is followed by a fresh
 * LoadRegions. Start, Stop and LoadChildren do nothing, so Restart has no effect and Reload only
 * refreshes config and statistics.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Management.Automation;

using Microsoft.Data.Caching.Commands;
using MDCAdminTool.Classes;

namespace MDCAdminTool
{
    public class MdcCache : PowerShellBase<CacheHost, CacheRegion>
    {
        #region Member Variables
        private bool _IsHighAvailability;
        private Eviction _Eviction;
        private long _TTL;
        private bool _NotExpirable;
        private bool _NotificationsEnabled;
        private NamedCacheStats _NamedCacheStats;
        private string _TypeName;
        private Collection<CacheRegion> _CacheRegions;

        #endregion

        #region Property

        public string TypeName
        {
            get { return _TypeName; }
            set
            {
                _TypeName = value;
                OnPropertyChanged("TypeName");
            }
        }

        public bool IsHighAvailability
        {
            get { return _IsHighAvailability; }
            set
            {
                _IsHighAvailability = value;
                OnPropertyChanged("IsHighAvailability");
            }
        }

        public Eviction Eviction
        {
            get { return _Eviction; }
            set
            {
                _Eviction = value;
                OnPropertyChanged("Eviction");
            }
        }

        public long TTL
        {
            get { return _TTL; }
            set
            {
                _TTL = value;
                OnPropertyChanged("TTL");
            }
        }

        public bool NotExpirable
        {
            get { return _NotExpirable; }
            set
            {
                _NotExpirable = value;
                OnPropertyChanged("NotExpirable");
            }
        }

        public Dictionary<string, string[]> HostRegionMap { get; set; }

        public NamedCacheStats NamedCacheStats
        {
            get { return _NamedCacheStats; }
            set
            {
                _NamedCacheStats = value;
                OnPropertyChanged("NamedCacheStats");
            }
        }

        public bool NotificationsEnabled
        {
            get { return _NotificationsEnabled; }
            set
            {
                _NotificationsEnabled = value;
                OnPropertyChanged("NotificationsEnabled");
            }
        }

        public Collection<CacheRegion> CacheRegions
        {
            get { return _CacheRegions; }
            set { _CacheRegions = value; OnPropertyChanged("CacheRegions"); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Params holds the name given here, and Parent is the CacheHost-typed property from
        /// PowerShellBase. LoadConfig later sets Name from the CacheName the cmdlet returns, but
        /// Params is not rebuilt, so all later cmdlet calls use this original name.
        /// </summary>
        public MdcCache(CacheHost host, string name)
        {
            this.Type = CacheType.CacheName;
            this.Name = name;
            this.Parent = host;
            // CacheRegions starts empty, but LoadRegions below replaces it with null when no
            // regions come back.
            this.CacheRegions = new Collection<CacheRegion>();
            Params = new Dictionary<string, object>
            { 
                { "CacheName",Name }
            };

            // Params must be assigned before these calls because both use it. Both calls run for
            // every MdcCache built, including each one GetCacheNames creates for a listed cache.
            LoadConfig();
            LoadRegions();
        }

        public MdcCache(CacheHost host, Microsoft.Data.Caching.AdminApi.CacheInfo cacheInfo)
            : this(host, cacheInfo.CacheName)
        {
        }

        /// <summary>
        /// The chained constructor has already loaded the server settings. The assignments below
        /// overwrite them with the caller's values, so the object reflects the requested cache even
        /// before New-Cache creates it.
        /// </summary>
        public MdcCache(CacheHost host, string name, bool notificationsEnabled, bool isHighAvailability, Eviction eviction, int Ttl, bool isExpirable)
            : this(host, name)
        {
            this.IsHighAvailability = isHighAvailability;
            this.Eviction = eviction;
            this.TTL = Ttl;
            // isExpirable is negated to fill NotExpirable; for example, isExpirable false gives
            // NotExpirable true.
            this.NotExpirable = !isExpirable;
            this.NotificationsEnabled = notificationsEnabled;
        }
        #endregion

        #region Public Method

        public void LoadRegions()
        {
            Collection<PSObject> result = Invoke("Get-CacheRegion", Params);

            // A null result (Invoke failed) or an empty one sets CacheRegions to null, not to an
            // empty collection, so readers must check for null.
            if (result == null || result.Count == 0)
            {
                this.CacheRegions = null;
            }
            else
            {
                this.CacheRegions = GetRegionResult(result);
            }
        }

        /// <summary>
        /// Each row needs RegionName and Role as strings and PortNo as an int. A missing or
        /// differently typed property throws, and LoadRegions does not catch it, so the exception
        /// reaches the caller, including a constructor.
        /// </summary>
        private Collection<CacheRegion> GetRegionResult(Collection<PSObject> r)
        {
            Collection<CacheRegion> regions = new Collection<CacheRegion>();
            foreach (PSObject o in r)
            {
                regions.Add(new CacheRegion((string)o.Properties["RegionName"].Value, (string)o.Properties["Role"].Value, (int)o.Properties["PortNo"].Value, this));
            }
            return regions;
        }

        public void AddRegion(string region, bool evictionOn)
        {
            try
            {
                // A null DataCache skips the creation without logging anything, but regions are
                // still reloaded below.
                var dataCache = Mirodor.Client.CacheClientFactory.GetCache(this);
                if (dataCache != null)
                {
                    // The region call is logged as a PowerShellCommand whose name is readable
                    // method-call text; for example, region r1 with eviction on gives
                    // DataCache.CreateRegion( r1 , True ).
                    Log(new PowerShellCommand { CommandName =
                         string.Format("DataCache.CreateRegion( {0} , {1} )",region,evictionOn)});
                    dataCache.CreateRegion(region, evictionOn);
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are logged as a PowerShellCommand that carries the message as its
                // name, and LoadRegions still runs afterwards.
                Log(new PowerShellCommand { CommandName = e.Message });
            }
            LoadRegions();
        }

        public override CacheStats LoadStatistics()
        {
            Collection<PSObject> result = Invoke("Get-CacheStatistics", this.Params);
            Collection<NamedCacheStats> namedCacheStats = BuildNamedCacheStats(result);
            // BuildNamedCacheStats never returns null, so the empty collection from a failed call
            // simply keeps the previous NamedCacheStats.
            if (namedCacheStats.Count > 0) this.NamedCacheStats = namedCacheStats[0];

            return this.NamedCacheStats;
        }

        public override void LoadConfig()
        {
            try
            {
                var result = Invoke("Get-CacheConfig", this.Params);
                if (result != null && result.Count > 0)
                {
                    var config = result[0];
                    if (config != null)
                    {
                        this.Name = (string)config.Properties["CacheName"].Value;
                        // EvictionType is parsed through its string form. Text that is neither an
                        // Eviction member name nor a number throws ArgumentException, which the
                        // catch below logs.
                        this.Eviction = (Eviction)Enum.Parse(typeof(Eviction), config.Properties["EvictionType"].Value.ToString());
                        this.NotExpirable = !Convert.ToBoolean(config.Properties["IsExpirable"].Value);
                        this.NotificationsEnabled = Convert.ToBoolean(config.Properties["NotificationsEnabled"].Value);
                        this.TTL = (long)config.Properties["TTL"].Value;
                        // Convert.ToBoolean turns the Secondaries count into a flag: 0 gives
                        // false, and 1 or any other nonzero number gives true.
                        this.IsHighAvailability = Convert.ToBoolean(config.Properties["Secondaries"].Value);
                        this.TypeName = (string)config.Properties["Type"].Value;
                    }
                }
            }
            catch (System.Exception e)
            {
                AddResultToLog(e.Message);
            }
        }

        public override void SaveConfig()
        {
            // Secondaries is passed here as the IsHighAvailability boolean, whereas CacheHost
            // sends 1 or 0 when creating a cache.
            Dictionary<string, object> commands = new Dictionary<string, object>
            { 
                {"CacheName",this.Name}, 
                {"Secondaries",this.IsHighAvailability},
                {"NotificationsEnabled",this.NotificationsEnabled},
                {"Eviction",this.Eviction},
                { "TTL",this.TTL},
                {"NotExpirable",this.NotExpirable}
            };

            // No reload follows, so the properties keep the values just sent even if
            // Set-CacheConfig failed.
            Invoke("Set-CacheConfig", commands);
        }

        public override void Add(CacheEntityBase item)
        {
            // Only CacheRegion items are handled, and others are ignored.
            if (item is CacheRegion)
                Add(item as CacheRegion);
        }

        public override void Add(CacheRegion region)
        {
            AddRegion(region.Name, region.EvictionOn);
        }

        public override void Remove(CacheRegion region)
        {
            Remove(region as CacheEntityBase);
        }

        public override void Remove(CacheEntityBase item)
        {
            try
            {
                // The log line is fixed text and does not name the region.
                Log("DataCliet.RemoveRegion(...)");
                var dataCache = Mirodor.Client.CacheClientFactory.GetCache(this);
                // Returning here leaves the try block early, so LoadRegions below is skipped when
                // no DataCache is available.
                if (dataCache == null) return;
                dataCache.RemoveRegion(item.Name);
            }
            catch (System.Exception e)
            {
                Log(new PowerShellCommand { CommandName = e.Message });
            }

            LoadRegions();
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        public override void LoadChildren()
        {
        }

        /// <summary>
        /// A null input gives an empty collection.
        /// </summary>
        internal static Collection<NamedCacheStats> BuildNamedCacheStats(Collection<PSObject> r)
        {
            Collection<NamedCacheStats> namedCacheStats = new Collection<NamedCacheStats>();

            if (r != null)
            {
                foreach (PSObject o in r)
                {
                    namedCacheStats.Add(ConvertPSObjectToNamedCacheStats(o));
                }
            }
            return namedCacheStats;
        }

        internal static NamedCacheStats ConvertPSObjectToNamedCacheStats(PSObject o)
        {
            return new NamedCacheStats
            {
                ItemCount = (long)o.Properties["ItemCount"].Value,
                MissCount = (long)o.Properties["MissCount"].Value,
                RegionCount = (long)o.Properties["RegionCount"].Value,
                RequestCount = (long)o.Properties["RequestCount"].Value,
                Size = (long)o.Properties["Size"].Value

            };
        }

        /// <summary>
        /// Secondaries is cast to int here, while LoadConfig converts it to a bool. A value of
        /// another runtime type throws from the cast.
        /// </summary>
        internal static CacheConfig ConvertPSObjectToCacheConfig(PSObject o)
        {
            return new CacheConfig
            {
                CacheName = (string)o.Properties["CacheName"].Value,
                EvictionType = (string)o.Properties["EvictionType"].Value,
                IsExpirable = (bool)o.Properties["IsExpirable"].Value,
                NotificationsEnabled = (bool)o.Properties["NotificationsEnabled"].Value,
                Secondaries = (int)o.Properties["Secondaries"].Value,
                TTL = (long)o.Properties["TTL"].Value,
                Type = (string)o.Properties["Type"].Value
            };
        }
        #endregion
    }
}
