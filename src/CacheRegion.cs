namespace MDCAdminTool
{
    /// <summary>
    /// A region of a named cache, as Get-CacheRegion lists it. Parent is the cache, which the
    /// commands read to reach the client API. A region has no service, config or children of its
    /// own, so those members do nothing.
    /// </summary>
    public class CacheRegion : CacheEntityBase
    {
        #region Member Variables

        private string _Role;
        private int _PortNo;
        private bool _EvictionOn;

        #endregion

        #region Property

        public string Role
        {
            get { return _Role; }
            set { _Role = value; OnPropertyChanged("Role"); }
        }

        public int PortNo
        {
            get { return _PortNo; }
            set { _PortNo = value; OnPropertyChanged("PortNo"); }
        }

        public bool EvictionOn
        {
            get { return _EvictionOn; }
            set { _EvictionOn = value; OnPropertyChanged("EvictionOn"); }
        }

        #endregion

        #region Constructor

        public CacheRegion(string name, string role, int portNo, MdcCache cache)
        {
            Type = CacheType.CacheRegion;
            Name = name;
            Role = role;
            PortNo = portNo;
            Parent = cache;
        }

        #endregion

        #region Public Method

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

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

        public override void LoadChildren()
        {
        }

        public override void LoadConfig()
        {
        }

        public override void SaveConfig()
        {
        }

        #endregion
    }
}
