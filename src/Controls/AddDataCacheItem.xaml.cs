namespace MDCAdminTool.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using MDCAdminTool.Controls.Data_Cache.ViewModels;
    using Microsoft.Data.Caching;
    using Microsoft.Data.Caching.AdminApi;

    public partial class AddDataCacheItem : Window
    {
        #region Public Properties
        /// <summary>
        /// True once Save was clicked; false when the window was closed any other way.
        /// </summary>
        public bool IsSave { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string Number { get; set; }
        #endregion Public Properties

        #region Constructors and Destructor
        public AddDataCacheItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Binds the window to a new view model holding the target cache and region; the region may
        /// be null when items go straight into the cache.
        /// </summary>
        public AddDataCacheItem( MdcCache cache, CacheRegion region )
            : this()
        {
            var viewModel = new MDCAdminTool.Controls.Data_Cache.ViewModels.AddDataCacheItemViewModel()
            {
                Cache = cache,
                Region = region,
            };

            this.DataContext = viewModel;
        }

        #endregion Constructors and Destructor

        #region Events
        /// <summary>
        /// Reads the three boxes and hides the window, which ends ShowDialog the way
        /// NewCacheNameWin does; the caller reads the values and closes the window.
        /// </summary>
        private void btnSave_Click( object sender, RoutedEventArgs e )
        {
            this.Key = this.tbKey.Text;
            this.Value = this.tbValue.Text;
            this.Number = this.tbNumber.Text;
            this.IsSave = true;
            this.Hide();
        }
        #endregion Events
    }
}
