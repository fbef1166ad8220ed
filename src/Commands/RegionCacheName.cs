using System.Windows;
using System.Windows.Input;

namespace MDCAdminTool.Commands
{
    /// <summary>
    /// Command binding for the RegionCacheName command.
    /// </summary>
    public class RegionCacheName : BaseCommandBinding
    {
        public RegionCacheName()
        {
            // The command comes from the application resources under the key "RegionCacheName", so
            // Application.Current must exist. If the key is missing or holds something other than
            // an ICommand, "as" yields null rather than throwing.
            Command = Application.Current.Resources["RegionCacheName"] as ICommand;
        }

        /// <summary>
        /// Called when the command is clicked.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MessageBox.Show(" TODO:// :-)");
        }

        /// <summary>
        /// Called when checking if the command can be executed. This simply enables the command.
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled in every state, with no check on the current selection or
            // connection.
            e.CanExecute = true;
        }
    }
}
