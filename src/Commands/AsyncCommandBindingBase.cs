using System.ComponentModel;
using System.Windows.Input;
using MDCAdminTool.Controls;
using System.Windows;
using MDCAdminTool.Classes;
namespace MDCAdminTool.Commands
{
    /// <summary>
    /// Represents CommandBinding according to Composite Command Library extensibility points.
    /// It supports asynchronous command execution.
    /// </summary>
    public abstract class AsyncCommandBindingBase : CommandBinding
    {
        BackgroundWorker bw;
        PowerShellProgressBar prg;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCommandBindingBase"/> class.
        /// </summary>
        protected AsyncCommandBindingBase()
        {
            //Attach to global progressbar if exists.
            bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.DoWork += bw_DoWork;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            // Null until the shared progress bar is registered in application properties;
            // OnCoreExecuted retries the lookup.
            prg = Application.Current.Properties["PowerShellProgressBar"] as PowerShellProgressBar;
            this.CanExecute += OnCanExecute;
            this.Executed += OnCoreExecuted;
        }

        /// <summary>
        /// Determines whether command can execute by default implementation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, even during a run; overlapping invocations are dropped in
            // OnCoreExecuted.
            e.CanExecute = true;
        }

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        protected abstract void OnExecuted(object sender, ExecutedRoutedEventArgs e);

        #region Private members
        /// <summary>
        /// Raised through the context captured when the worker started, normally the UI thread, so
        /// the bar can be stopped and an error from OnExecuted shown here.
        /// </summary>
        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (prg != null) prg.Stop();
            if (e.Error != null) App.Output.Items.Add(new ErrorMessage { Message = e.Error.Message });
        }

        /// <summary>
        /// Runs on the worker thread, so OnExecuted overrides must marshal any UI access through a
        /// Dispatcher.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            OnExecuted(sender, e.Argument as ExecutedRoutedEventArgs);
        }

        /// <summary>
        /// Begin of CompositeCommand execution path. It handles asynchronous methods.
        /// </summary>
        /// <param name="sender">Event sender. Mostly a CommandBinding object.</param>
        /// <param name="e">Event arguments</param>
        protected void OnCoreExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // One worker per binding: executions while busy are dropped, not queued, and
            // RunWorkerAsync would throw InvalidOperationException if called now.
            if (bw.IsBusy) return;//Already running
            bw.RunWorkerAsync(e);
            if (prg == null) prg = Application.Current.Properties["PowerShellProgressBar"] as PowerShellProgressBar;
            if (prg != null) prg.Start();
        }
        #endregion
    }
}
