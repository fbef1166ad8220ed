/*
 * A command binding that opens a tab for a cache cluster's security settings. Like the health
 * command, OnExecuted resolves a CacheCluster from the parameter, either directly or from a
 * GroupBase's Cluster. It then adds a tab through the base class's InitTabControl and AddNewTab.
 * OnCanExecute uses the same AutoStart/ManualStart rule on an ICacheCommand parameter.
 */
using System;

namespace MDCAdminTool.Commands
{
    using System.Windows.Input;
    using MDCAdminTool.Controls;
    using Microsoft.Data.Caching.AdminApi;    

    public class ManageClusterSecurity : MDCAdminTool.AddTabCommandBindingBase
    {
#region Constructors and Destructor
        public ManageClusterSecurity()
        {
            this.Command = System.Windows.Application.Current.Resources["ManageClusterSecurity"] as ICommand;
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
                    return;
                }
            }

            // InitTabControl must return a control before any tab is added. A null control, or a
            // group with no cluster, ends the call quietly.
            if( this.InitTabControl() == null || cluster == null )
            {
                return;
            }

            // Dispatcher.Invoke runs the AddNewTab call synchronously on the tab control's thread.
            // The ManageSecurity view receives the cluster it will edit.
            TabControl.Dispatcher.Invoke(
               new Action( () => { this.AddNewTab( new MDCAdminTool.Controls.Cache_Cluster.TabHeader() { Title = "Cluster Security Settings", }, new MDCAdminTool.Controls.Cache_Cluster.ManageSecurity( cluster ) ); } ) );
        }

        protected override void OnCanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            ICacheCommand cacheCommand = e.Parameter as ICacheCommand;
            if( cacheCommand != null )
            {
                // The command is enabled only for these two statuses; in every other case
                // CanExecute keeps its default value.
                if( cacheCommand.Status == ServiceStatus.AutoStart || cacheCommand.Status == ServiceStatus.ManualStart )
                {
                    e.CanExecute = true;
                }
            }
        }
#endregion Protected Methods
    }
}
