namespace MDCAdminTool.Controls.Data_Cache.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;
    using Microsoft.Data.Caching;
    using Mirodor.Client;

    /// <summary>
    /// Searches one cache through its client API: by key in the cache itself, or, when no key is
    /// given, by tag within each of the cache's regions. Errors go to the output list.
    /// </summary>
    public class SearchDataCacheViewModel : INotifyPropertyChanged
    {
        #region Member Variables
        private MdcCache _Cache;
        private string _Key;
        private string _Tag;
        private readonly ObservableCollection<KeyValuePair<string, object>> _Results = new ObservableCollection<KeyValuePair<string, object>>();
        private readonly ICommand _SearchCommand;
        #endregion Member Variables

        #region Constructors and Destructor
        public SearchDataCacheViewModel()
        {
            this._SearchCommand = new SearchCommandImpl( this );
        }
        #endregion Constructors and Destructor

        #region Public Properties
        public MdcCache Cache
        {
            get { return this._Cache; }
            set
            {
                this._Cache = value;
                this.OnPropertyChanged( "Cache" );
            }
        }

        public string Key
        {
            get { return this._Key; }
            set
            {
                this._Key = value;
                this.OnPropertyChanged( "Key" );
            }
        }

        public string Tag
        {
            get { return this._Tag; }
            set
            {
                this._Tag = value;
                this.OnPropertyChanged( "Tag" );
            }
        }

        /// <summary>
        /// The same collection for the life of the view model; each search clears and refills it.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, object>> Results
        {
            get { return this._Results; }
        }

        /// <summary>
        /// Runs Search; always enabled.
        /// </summary>
        public ICommand SearchCommand
        {
            get { return this._SearchCommand; }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// A key wins over a tag. A key that is not in the cache, a tag on no item or an empty
        /// search give no results. An error is posted to the output list.
        /// </summary>
        public void Search()
        {
            this.Results.Clear();
            try
            {
                if( !String.IsNullOrEmpty( this.Key ) )
                {
                    object value = CacheClientFactory.GetCache( this.Cache ).Get( this.Key );
                    if( value != null )
                    {
                        this.Results.Add( new KeyValuePair<string, object>( this.Key, value ) );
                    }
                }
                else if( !String.IsNullOrEmpty( this.Tag ) && this.Cache.CacheRegions != null )
                {
                    // Tags live only inside regions, so each region of the cache is searched.
                    DataCache dataCache = CacheClientFactory.GetCache( this.Cache );
                    foreach( CacheRegion region in this.Cache.CacheRegions )
                    {
                        foreach( KeyValuePair<string, object> item in dataCache.GetObjectsByTag( new DataCacheTag( this.Tag ), region.Name ) )
                        {
                            this.Results.Add( item );
                        }
                    }
                }
            }
            catch( Exception e )
            {
                if( App.Output != null )
                {
                    App.Output.Items.Add( new ErrorMessage { Message = e.Message } );
                }
            }
        }
        #endregion Public Methods

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged( string property )
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if( handler != null )
            {
                handler( this, new PropertyChangedEventArgs( property ) );
            }
        }
        #endregion INotifyPropertyChanged Members

        #region Nested Types
        /// <summary>
        /// The button's command: always executable, runs the owner's Search.
        /// </summary>
        private sealed class SearchCommandImpl : ICommand
        {
            private readonly SearchDataCacheViewModel owner;

            public SearchCommandImpl( SearchDataCacheViewModel owner )
            {
                this.owner = owner;
            }

            // Never raised: the command is always enabled.
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute( object parameter )
            {
                return true;
            }

            public void Execute( object parameter )
            {
                this.owner.Search();
            }
        }
        #endregion Nested Types
    }
}
