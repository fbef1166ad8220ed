namespace MDCAdminTool.Controls.Cache_Cluster
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Edits a cluster's security settings (SecurityMode, ProtectionLevel): they are read from the
    /// server when the control is built and written back by Save.
    /// </summary>
    public partial class ManageSecurity : UserControl
    {
        #region Member Variables
        private readonly CacheCluster cluster;
        #endregion Member Variables

        #region Constructors and Destructor
        public ManageSecurity()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the cluster's current settings (Get-CacheClusterSecurity) before binding to it, so
        /// the boxes show the server's values.
        /// </summary>
        public ManageSecurity( CacheCluster cluster )
            : this()
        {
            this.cluster = cluster;
            if( cluster != null )
            {
                cluster.LoadConfig();
            }

            this.DataContext = cluster;
        }
        #endregion Constructors and Destructor

        #region Events
        /// <summary>
        /// Writes the selected values back (Set-CacheClusterSecurity); the result and any error
        /// reach the output list through the cluster's own logging.
        /// </summary>
        private void btnSave_Click( object sender, RoutedEventArgs e )
        {
            if( this.cluster != null )
            {
                this.cluster.SaveConfig();
            }
        }
        #endregion Events
    }
}
