/*
 * Binds the command found under the ConfigCacheHost resource key, passing a CacheHost command
 * parameter to App.NewTab; the command is always reported executable.
 */
namespace MDCAdminTool.Commands
{
    using System;
    using System.Windows.Input;
    using System.Windows;

    public class ConfigCacheHost : CommandBinding
        {
            public ConfigCacheHost()
            {
                Command = Application.Current.Resources["ConfigCacheHost"] as ICommand;
                 Executed += new ExecutedRoutedEventHandler(OnExecuted);
                CanExecute += new CanExecuteRoutedEventHandler(OnCanExecute);
            }
            protected void OnExecuted(Object sender, ExecutedRoutedEventArgs e) {
                // The as cast yields null for any other parameter type, so such invocations are
                // ignored.
                CacheHost host = e.Parameter as CacheHost;
                if (host != null) 
                    App.NewTab(host);
            }

            protected void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e) {
                e.CanExecute = true;
            }
        }
}
