/*
 * Binds the command found under the ConfigCacheName resource key, passing an MdcCache command
 * parameter to App.NewTab; the command is always reported executable.
 */
namespace MDCAdminTool.Commands
{
    using System;
    using System.Windows.Input;
    using System.Windows;

    public class ConfigCacheName : CommandBinding
        {
            public ConfigCacheName()
            {
                Command = Application.Current.Resources["ConfigCacheName"] as ICommand;
                Executed += new ExecutedRoutedEventHandler(OnExecuted);
                CanExecute += new CanExecuteRoutedEventHandler(OnCanExecute);
            }

            protected void OnExecuted(Object sender, ExecutedRoutedEventArgs e) {
                // A null or non-MdcCache parameter fails the cast, and the execution does nothing.
                MdcCache cache = e.Parameter as MdcCache;
                if (cache != null) 
                    App.NewTab(cache);
            }

            protected void OnCanExecute(Object sender, CanExecuteRoutedEventArgs e) {
                e.CanExecute = true;
            }
        }
}
