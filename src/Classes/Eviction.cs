namespace MDCAdminTool.Classes
{
    /// <summary>
    /// A cache's eviction policy; the names parse the server's EvictionType text.
    /// </summary>
    public enum Eviction
    {
        None,
        LRU
    }
}
