namespace MDCAdminTool
{
    using System.Windows.Controls;

    /// <summary>
    /// An asynchronous command binding that opens its result in a new tab of the main window's tab
    /// control. OnExecuted runs on a worker thread, so AddNewTab (and building the header and
    /// content) must be marshalled through TabControl.Dispatcher.
    /// </summary>
    public abstract class AddTabCommandBindingBase : Commands.AsyncCommandBindingBase
    {
        #region Protected Properties
        /// <summary>
        /// The tab control new tabs go to; set by InitTabControl.
        /// </summary>
        protected TabControl TabControl { get; set; }
        #endregion Protected Properties

        #region Protected Methods
        /// <summary>
        /// Takes the application's tab control (App.TabControl) and returns it; null while the main
        /// window has not registered one.
        /// </summary>
        protected TabControl InitTabControl()
        {
            this.TabControl = App.TabControl;
            return this.TabControl;
        }

        /// <summary>
        /// Adds a tab with the given header and content and selects it. Must run on the tab
        /// control's thread, after InitTabControl.
        /// </summary>
        protected void AddNewTab( object header, object content )
        {
            TabItem tabItem = new TabItem() { Header = header, Content = content, };
            this.TabControl.Items.Add( tabItem );
            this.TabControl.SelectedItem = tabItem;
        }
        #endregion Protected Methods
    }
}
