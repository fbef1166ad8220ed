using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Management.Automation;
using Microsoft.Data.Caching.AdminApi;

namespace MDCAdminTool
{
    /// <summary>
    /// A cache cluster, addressed by the path of its cluster configuration file. Construction runs
    /// Use-CacheCluster and Get-CacheHost, which builds a CacheHost per host.
    /// </summary>
    public class CacheCluster : PowerShellBase<Clusters, CacheHost>
    {
        #region Member Variables

        private Collection<CacheHost> _Hosts = new Collection<CacheHost>();
        private string _SecurityMode;
        private string _ProtectionLevel;

        #endregion

        #region Property

        public Collection<CacheHost> Hosts
        {
            get { return _Hosts; }
            set { _Hosts = value; OnPropertyChanged("Hosts"); }
        }

        public string SecurityMode
        {
            get { return _SecurityMode; }
            set { _SecurityMode = value; OnPropertyChanged("SecurityMode"); }
        }

        public string ProtectionLevel
        {
            get { return _ProtectionLevel; }
            set { _ProtectionLevel = value; OnPropertyChanged("ProtectionLevel"); }
        }

        #endregion

        #region Constructor

        public CacheCluster(string configFile)
        {
            Type = CacheType.CacheCluster;
            Name = configFile;

            UseCacheCluster();
            LoadCacheHosts();
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Points the snap-in at this cluster's configuration file.
        /// </summary>
        public void UseCacheCluster()
        {
            Invoke("Use-CacheCluster", new Dictionary<string, object>
            {
                { "Provider", "XML" },
                { "ConnectionString", Name }
            });
        }

        /// <summary>
        /// A null result leaves Hosts unchanged. The cluster's status is that of its first running
        /// host, else Down.
        /// </summary>
        public void LoadCacheHosts()
        {
            var results = Invoke("Get-CacheHost");
            if (results == null) return;

            Collection<CacheHost> hosts = new Collection<CacheHost>();
            foreach (PSObject r in results)
            {
                if (r.BaseObject is HostInfo)
                {
                    hosts.Add(new CacheHost(r.BaseObject as HostInfo, this));
                }
            }
            Hosts = hosts;

            CacheHost running = hosts.FirstOrDefault(h => h.Status != ServiceStatus.Down);
            Status = running != null ? running.Status : ServiceStatus.Down;
        }

        public void GetHealthStatus()
        {
            Invoke("Get-CacheClusterHealth");
        }

        public override void Start()
        {
            Invoke("Start-CacheCluster");
            LoadCacheHosts();
        }

        public override void Stop()
        {
            Invoke("Stop-CacheCluster");
            LoadCacheHosts();
        }

        public override void LoadChildren()
        {
            LoadCacheHosts();
        }

        /// <summary>
        /// The cluster's configuration here is its security settings.
        /// </summary>
        public override void LoadConfig()
        {
            var result = Invoke("Get-CacheClusterSecurity");
            if (result == null || result.Count == 0) return;

            SecurityMode = (string)result[0].Properties["SecurityMode"].Value;
            ProtectionLevel = (string)result[0].Properties["ProtectionLevel"].Value;
        }

        public override void SaveConfig()
        {
            Invoke("Set-CacheClusterSecurity", new Dictionary<string, object>
            {
                { "SecurityMode", SecurityMode },
                { "ProtectionLevel", ProtectionLevel }
            });
        }

        /// <summary>
        /// Hosts join a cluster through its configuration file, so a cluster adds and removes
        /// nothing itself.
        /// </summary>
        public override void Add(CacheEntityBase item)
        {
        }

        public override void Remove(CacheEntityBase item)
        {
        }

        public override CacheStats LoadStatistics()
        {
            return null;
        }

        #endregion
    }
}
