/*
 * The code-behind for a search view that binds to one cache through a SearchDataCacheViewModel.
 * The parameterless constructor only loads the XAML, and the cache constructor chains to it.
 */
namespace MDCAdminTool.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Data.Caching;
    using Microsoft.Data.Caching.AdminApi;
    using MDCAdminTool.Controls.Data_Cache.ViewModels;

    /// <summary>
    /// Interaction logic for SearchDataCache.xaml
    /// </summary>
    public partial class SearchDataCache : UserControl
    {
        #region Constructors and Destructor
        public SearchDataCache()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the XAML before the view model is set as DataContext, so the
        /// bindings resolve against this cache.
        /// </summary>
        public SearchDataCache( MdcCache cache )
            : this()
        {
            var viewModel = new Data_Cache.ViewModels.SearchDataCacheViewModel()
            {
                Cache = cache,
            };

            this.DataContext = viewModel;
        }

        #endregion Constructors and Destructor
    }
}
