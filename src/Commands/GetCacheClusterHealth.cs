/*
 * A WPF command binding that asks one cache cluster for its health status. OnExecuted accepts
 * either a CacheCluster or a GroupBase as the command parameter and takes the group's Cluster in
 * the second case. It selects that cluster and then queries it. OnCanExecute decides whether the
 * command is enabled from a separate parameter type, ICacheCommand, and its service status.
 */
namespace MDCAdminTool.Commands
{
    using System.Windows.Input;
    using MDCAdminTool.Controls;
    using Microsoft.Data.Caching.AdminApi;

    public class GetCacheClusterHealth : AsyncCommandBindingBase
    {
        #region Constructors and Destructor

        public GetCacheClusterHealth( )
        {
            // The command comes from the application resources under this key, so the binding only
            // matches when the resource holds an ICommand; otherwise Command is null.
            this.Command = System.Windows.Application.Current.Resources["GetCacheClusterHealth"] as ICommand;
        }

        #endregion Constructors and Destructor

        #region Protected Methods

        protected override void OnExecuted( object sender, ExecutedRoutedEventArgs e )
        {
            CacheCluster cluster = e.Parameter as CacheCluster;
            if( cluster == null )
            {
                GroupBase group = e.Parameter as GroupBase;
                if( group != null )
                {
                    cluster = group.Cluster;
                }
                else
                {
                    // A parameter that is neither a cluster nor a group ends the call without
                    // doing anything.
                    return;
                }
            }

            // A group may hold no cluster; that is ignored as well.
            if( cluster == null )
            {
                return;
            }

            // The cluster is selected before querying, so the health request goes to this cluster.
            cluster.UseCacheCluster();

            cluster.GetHealthStatus();
        }

        protected override void OnCanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            ICacheCommand cacheCommand = e.Parameter as ICacheCommand;
            if( cacheCommand != null )
            {
                // Only the AutoStart and ManualStart statuses enable the command. CanExecute is
                // never set to false here, so any other status, or a parameter that is not an
                // ICacheCommand, keeps the event's default value.
                if( cacheCommand.Status == ServiceStatus.AutoStart || cacheCommand.Status == ServiceStatus.ManualStart )
                {
                    e.CanExecute = true;
                }
            }
        }

        #endregion Protected Methods
    }
}
