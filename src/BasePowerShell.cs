/*
 * Runs Distributed Cache administration cmdlets through a PowerShell runspace and shows each
 * command, its results and errors in a WPF ListBox shared through the application's Properties.
 * The constructor opens a runspace with the caching snap-in. Derived classes call Invoke, which
 * logs the command, runs it in a new pipeline and passes each result through type-specific
 * converters to the list. Writes to the list go through AddResultToLog, which queues them on the
 * ListBox's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows.Controls;

namespace MDCAdminTool
{
    public class BasePowerShell : IDisposable
    {
        /// <summary>
        /// Stays null if opening failed before the factory created it, and Invoke then tries to
        /// open it again.
        /// </summary>
        protected Runspace RunSpace = null;
        /// <summary>
        /// Replaced by a new pipeline on every Invoke call.
        /// </summary>
        protected Pipeline PipeLine;
        protected Dictionary<string, object> Params;

        public bool IsRunSpaceOpen { get; set; }

        /// <summary>
        /// Adds the item and selects it so the list shows the latest entry, ignoring any failure,
        /// including a missing Output. It must run on the ListBox's thread, which is why
        /// AddResultToLog dispatches to it.
        /// </summary>
        protected void Log(object item)
        {
            try
            {
                Output.Items.Add(item);
                Output.SelectedItem = item;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get access to the ResultBox.Output from the main window
        /// </summary>
        private ListBox Output
        {
            get
            {
                // Yields null when the key is absent or holds something other than a ListBox, and
                // callers check for that.
                return (System.Windows.Application.Current.Properties["Output"] as ListBox);
            }
        }

        public BasePowerShell()
        {
            IsRunSpaceOpen = false;
            OpenRunSpace();
        }

        private void OpenRunSpace()
        {
            PSSnapInException snapEx = null;
            try
            {
                RunspaceConfiguration RSConfig = RunspaceConfiguration.Create();
                // Snap-in load errors come back through snapEx rather than being thrown, so they
                // are reported only if a later step throws.
                RSConfig.AddPSSnapIn("Microsoft.Data.Caching.Commands", out snapEx);
                RunSpace = RunspaceFactory.CreateRunspace(RSConfig);
                RunSpace.Open();
                IsRunSpaceOpen = true;

            }
            catch (Exception ex)
            {
                IsRunSpaceOpen = false;
                if (snapEx != null)
                {
                    // Logged before the general exception so the snap-in cause appears first in
                    // the list.
                    Log(new ErrorMessage { Message = snapEx.Message });
                }
                Log(new ErrorMessage { Message = ex.Message });
            }
        }

        /// <summary>
        /// Fallback for callers that never call Dispose, since Dispose suppresses finalization once
        /// it has run.
        /// </summary>
        ~BasePowerShell()
        {
            Dispose();
        }

        protected Collection<PSObject> Invoke(string commandName)
        {
            return Invoke(commandName, new Dictionary<string, object>());
        }

        protected Collection<PSObject> Invoke(string commandName, Dictionary<string, object> commands)
        {
            Collection<PSObject> results = null;
            
            // Logged before execution so the command appears in the list even if it fails.
            AddResultToLog(new PowerShellCommand { CommandName = commandName, Parameters = commands});
            
            try
            {
                Command cmd = new Command(commandName);

                foreach (KeyValuePair<string, object> command in commands)
                {
                    cmd.Parameters.Add(new CommandParameter(command.Key, command.Value));
                }

                if (RunSpace == null)
                {
                    OpenRunSpace();
                }

                PipeLine = RunSpace.CreatePipeline();
                PipeLine.Commands.Add(cmd);
                results = PipeLine.Invoke();
                InsertResultToOutput(results);
            }
            catch (Exception ex)
            {
                if (Output != null)
                {
                    AddResultToLog(new ErrorMessage { Message = ex.Message });
                }
            }
            // Null when anything in the try block threw, so callers must handle a null collection.
            return results;
        }


        private void InsertResultToOutput(IEnumerable<PSObject> result)
        {
            foreach (var r in result)
            {
                if (Output != null)
                {
                    // Matches on the runtime type's short name. For example, a HostCacheStats
                    // object is shown in the form CacheHost converts it to. Unmatched objects
                    // whose text contains "ErrorCode" are shown as errors, and the rest are shown
                    // raw.
                    if (r.BaseObject.GetType().Name == "HostCacheStats")
                    {
                        AddResultToLog(CacheHost.ConvertPSObjectToHostCacheStats(r));
                    }
                    else if (r.BaseObject.GetType().Name == "NamedCacheStats")
                    {
                        AddResultToLog(MdcCache.ConvertPSObjectToNamedCacheStats(r));
                    }
                    else if (r.BaseObject.GetType().Name == "CacheConfig")
                    {
                        AddResultToLog(MdcCache.ConvertPSObjectToCacheConfig(r));
                    }
                    else if (r.BaseObject.GetType().Name == "HostConfig")
                    {
                        AddResultToLog(CacheHost.ConvertPSObjectToHostConfig(r));
                    }
                    else if (r.BaseObject.ToString().Contains("ErrorCode"))
                    {
                        AddResultToLog(new ErrorMessage { Message = r.BaseObject.ToString() });   
                    }
                    else
                    {
                        AddResultToLog(r.BaseObject);
                    }
                    
                }

                
            }
        }

        protected void AddResultToLog(object obj)
        {
            if (Output == null)
            {
                return;
            }

            // BeginInvoke queues the write on the UI thread and returns at once, so results and
            // errors can be logged from any thread.
            Output.Dispatcher.BeginInvoke((Action)(() => Log(obj)));

        }

        public void Dispose()
        {
            if (RunSpace != null)
            {
                RunSpace.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
