namespace MDCAdminTool
{
    /// <summary>
    /// A node that belongs to a cluster; the cluster commands accept it in place of the cluster.
    /// </summary>
    public class GroupBase
    {
        public CacheCluster Cluster { get; set; }
    }
}
