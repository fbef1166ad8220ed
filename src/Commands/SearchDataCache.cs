/*
 * A plain CommandBinding that opens a search window for one cache. The parameter can be an
 * MdcCache or a CacheRegion, in which case the region's Parent is used. The command is always
 * reported as executable, so whether anything happens depends only on resolving a cache at
 * execution time.
 */
namespace MDCAdminTool.Commands
{
    public class SearchDataCache : System.Windows.Input.CommandBinding
    {
        public SearchDataCache()
        {
            this.Command = System.Windows.Application.Current.Resources["SearchDataCacheCommand"] as System.Windows.Input.ICommand;
            // This class derives straight from CommandBinding with no base class to hook the
            // events, so both handlers are attached here by hand.
            this.CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.OnCanExecute);
            this.Executed +=new System.Windows.Input.ExecutedRoutedEventHandler(this.OnExecuted);
        }

        protected void OnExecuted( object sender, System.Windows.Input.ExecutedRoutedEventArgs e )
        {
            MdcCache cache = e.Parameter as MdcCache;
            CacheRegion region = null;
            if( cache == null )
            {
                region = e.Parameter as CacheRegion;
                if( region != null )
                {
                    // The as-cast gives null when a region's Parent is not an MdcCache, and the
                    // later null check then ignores the call.
                    cache = region.Parent as MdcCache;
                }
            }

            if( cache == null )
            {
                return;
            }
            else
            {
                try
                {
                    MDCAdminTool.Controls.SearchDataCacheWin wSearchDataCache = new MDCAdminTool.Controls.SearchDataCacheWin() { Cache = cache, };

                    // Show opens the window modelessly and returns at once, so several search
                    // windows can be open at the same time.
                    wSearchDataCache.Show();
                }
                catch
                {
                }
            }
        }

        protected void OnCanExecute( object sender, System.Windows.Input.CanExecuteRoutedEventArgs e )
        {
            // The command is enabled for any parameter, including null.
            e.CanExecute = true;
        }
    }
}
