namespace MDCAdminTool.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using MDCAdminTool.Controls.Data_Cache.ViewModels;
    using Microsoft.Data.Caching;
    using Microsoft.Data.Caching.AdminApi;

    public partial class AddDataCacheItem : Window
    {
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
    }
}
