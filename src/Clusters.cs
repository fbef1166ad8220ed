using System.Collections.ObjectModel;

namespace MDCAdminTool
{
    /// <summary>
    /// The clusters the user has connected to; the tree shows them.
    /// </summary>
    public class Clusters : ObservableCollection<CacheCluster>
    {
    }
}
