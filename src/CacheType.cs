namespace MDCAdminTool
{
    /// <summary>
    /// The kind of entity a tree node stands for.
    /// </summary>
    public enum CacheType
    {
        CacheCluster,
        CacheHost,
        CacheName,
        CacheRegion
    }
}
