namespace MDCAdminTool.Controls
{
    using System.Windows;

    /// <summary>
    /// Hosts the SearchDataCache control for one cache; the SearchDataCache command sets Cache and
    /// shows the window (modeless).
    /// </summary>
    public partial class SearchDataCacheWin : Window
    {
        #region Member Variables
        private MdcCache _Cache;
        #endregion Member Variables

        #region Constructors and Destructor
        public SearchDataCacheWin()
        {
            this.InitializeComponent();
        }
        #endregion Constructors and Destructor

        #region Public Properties
        /// <summary>
        /// Setting it replaces the window's content with a new search control for the cache (a
        /// null cache leaves the window empty) and names the cache in the title.
        /// </summary>
        public MdcCache Cache
        {
            get { return this._Cache; }
            set
            {
                this._Cache = value;
                if( value == null )
                {
                    this.Content = null;
                    this.Title = "Search Data Cache";
                }
                else
                {
                    this.Content = new SearchDataCache( value );
                    this.Title = "Search Data Cache - " + value.Name;
                }
            }
        }
        #endregion Public Properties
    }
}
