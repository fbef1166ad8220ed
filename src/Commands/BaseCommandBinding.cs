using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using MDCAdminTool.Controls;

namespace MDCAdminTool.Commands
{
    public abstract class BaseCommandBinding : CommandBinding
    {
        private readonly BackgroundWorker bw;
        private PowerShellProgressBar prg;

        protected BaseCommandBinding()
        {
            bw = new BackgroundWorker();

            bw.WorkerReportsProgress = true;
            bw.DoWork += bw_DoWork; 
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            prg = Application.Current.Properties["PowerShellProgressBar"] as PowerShellProgressBar;
            CanExecute += OnCanExecute;

            Executed += OnCoreExecuted;
        }

        /// <summary>
        /// Stop the animation
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This still runs if OnExecuted throws (the exception goes to e.Error, which is shown
            // in the output list), so the bar always stops. It is raised on the thread that started
            // the worker, normally the UI thread.
            if (prg != null)
                prg.Stop();
            if (e.Error != null)
                App.Output.Items.Add(new ErrorMessage { Message = e.Error.Message });
        }

        /// <summary>
        /// Do any time consuming work
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on a worker thread, so OnExecuted implementations must not touch WPF
            // elements directly. The argument is the ExecutedRoutedEventArgs passed to
            // RunWorkerAsync.
            OnExecuted(sender, e.Argument as ExecutedRoutedEventArgs);
        }

        /// <summary>
        /// Called when [core executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        protected void OnCoreExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only one run per command at a time; a second execute while busy is dropped, since
            // RunWorkerAsync throws if the worker is already busy.
            if (bw.IsBusy)
                return;

            bw.RunWorkerAsync(e);

            // The bar may be registered in application properties after this binding was
            // constructed, so the lookup is retried here.
            if (prg == null)
                prg = Application.Current.Properties["PowerShellProgressBar"] as PowerShellProgressBar;

            if (prg != null)
                prg.Start();
        }

        /// <summary>
        /// Called when [can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        protected abstract void OnCanExecute(object sender, CanExecuteRoutedEventArgs e);

        /// <summary>
        /// Called when [executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        protected abstract void OnExecuted(object sender, ExecutedRoutedEventArgs e);
    }
}
