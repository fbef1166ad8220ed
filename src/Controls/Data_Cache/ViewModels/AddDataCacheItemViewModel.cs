namespace MDCAdminTool.Controls.Data_Cache.ViewModels
{
    /// <summary>
    /// The target of the AddDataCacheItem window: the cache, and the region when the items go
    /// into one (null for the cache itself).
    /// </summary>
    public class AddDataCacheItemViewModel
    {
        #region Public Properties
        public MdcCache Cache { get; set; }
        public CacheRegion Region { get; set; }
        #endregion Public Properties
    }
}
