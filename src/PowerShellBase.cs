/*
 * Gives each cache node its own PowerShell runspace with the caching snap-in, opened by the
 * constructor, and runs named cmdlets in it through Invoke. Invoke logs the command, runs it in a
 * new pipeline and converts each result into a display object for the shared Output list. It
 * returns the raw results, or null when the pipeline step threw. Log entries are posted to the
 * Output dispatcher, so they appear asynchronously. Dispose, also reached from the finalizer,
 * releases the runspace.
 */
using System;
using System.IO;

using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Management.Automation.Runspaces;
using System.Management.Automation;

using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;

namespace MDCAdminTool
{
    public abstract class PowerShellBase<TParent, TChild> : CacheEntityBase, IDisposable, ICacheCommand<TChild>
        where TChild : CacheEntityBase
    {
        #region Member Variables

        /// <summary>
        /// Created by OpenRunSpace, and stays null if creation failed before CreateRunspace
        /// returned.
        /// </summary>
        protected Runspace RunSpace;
        /// <summary>
        /// Replaced by each Invoke call and kept only as the most recent pipeline.
        /// </summary>
        protected Pipeline PipeLine;
        /// <summary>
        /// Default cmdlet parameters that derived constructors fill in before their first Invoke.
        /// </summary>
        protected Dictionary<string, object> Params;
        #endregion

        #region Property

        public bool IsRunSpaceOpen { get; set; }

        public TParent Parent { get; set; }

        #endregion

        #region Override Method

        /// <summary>
        /// Base constructors run before derived constructor bodies, so the runspace is open before
        /// CacheHost or MdcCache call Invoke from their constructors.
        /// </summary>
        protected PowerShellBase()
        {
            IsRunSpaceOpen = false;
            OpenRunSpace();
        }

        ~PowerShellBase()
        {
            Dispose();
        }
        #endregion

        #region Private Method

        private void OpenRunSpace()
        {
            PSSnapInException snapInException = null;

            try
            {
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();
                // snapInException is only logged when an exception is caught below.
                runspaceConfiguration.AddPSSnapIn("Microsoft.Data.Caching.Commands", out snapInException);
                RunSpace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                RunSpace.Open();
                IsRunSpaceOpen = true;

            }
            catch (System.Exception e)
            {
                // If Open throws after CreateRunspace succeeded, RunSpace stays assigned but not
                // open, and Invoke will not reopen it because it only checks for null.
                IsRunSpaceOpen = false;
                if (snapInException != null)
                    Log(new ErrorMessage { Message = snapInException.Message });
                Log(new ErrorMessage { Message = e.Message });
            }
        }

        /// <summary>
        /// Powershell command with no parameter
        /// </summary>
        /// <param name="commandName">The command name to invoke</param>
        /// <returns>Powershell result collection</returns>
        protected Collection<PSObject> Invoke(string commandName)
        {
            return Invoke(commandName, new Dictionary<string, object>());
        }

        /// <summary>
        /// The command is logged before it runs, so failed calls also appear in Output, and each
        /// dictionary entry becomes a named parameter. Any exception is caught and logged,
        /// including a null RunSpace after a second failed OpenRunSpace; in that case null is
        /// returned, and callers check for it.
        /// </summary>
        protected Collection<PSObject> Invoke(string commandName, Dictionary<string, object> commands)
        {
            Collection<PSObject> result = null;
            AddResultToLog(new PowerShellCommand { CommandName = commandName, Parameters = commands });
            try
            {
                Command command = new Command(commandName);
                foreach (KeyValuePair<string, object> command_params in commands)
                {
                    command.Parameters.Add(new CommandParameter(command_params.Key, command_params.Value));
                }

                if (RunSpace == null)
                {
                    OpenRunSpace();
                }

                PipeLine = RunSpace.CreatePipeline();
                PipeLine.Commands.Add(command);

                result = PipeLine.Invoke();

                // Conversion runs inside the try, so a converter that throws is logged as an
                // error, but result is already set and is still returned.
                InsertResultToOutput(result);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
                if (Output != null)
                {
                    AddResultToLog(new ErrorMessage { Message = e.Message });
                }
            }

            return result;
        }

        /// <summary>
        /// Matches on the simple type name only, so any type named HostCacheStats, NamedCacheStats,
        /// CacheConfig or HostConfig is converted. Other objects whose text contains ErrorCode
        /// become ErrorMessage entries, and the rest are logged as they are.
        /// </summary>
        private void InsertResultToOutput(IEnumerable<PSObject> result)
        {
            foreach (PSObject o in result)
            {
                if (Output != null)
                {
                    if (o.BaseObject.GetType().Name == "HostCacheStats")
                    {
                        AddResultToLog(CacheHost.ConvertPSObjectToHostCacheStats(o));
                    }
                    else if (o.BaseObject.GetType().Name == "NamedCacheStats")
                    {
                        AddResultToLog(MdcCache.ConvertPSObjectToNamedCacheStats(o));
                    }
                    else if (o.BaseObject.GetType().Name == "CacheConfig")
                    {
                        AddResultToLog(MdcCache.ConvertPSObjectToCacheConfig(o));
                    }
                    else if (o.BaseObject.GetType().Name == "HostConfig")
                    {
                        AddResultToLog(CacheHost.ConvertPSObjectToHostConfig(o));
                    }
                    else if (o.BaseObject.ToString().Contains("ErrorCode"))
                    {
                        AddResultToLog(new ErrorMessage { Message = o.BaseObject.ToString() });
                    }
                    else
                    {
                        AddResultToLog(o.BaseObject);
                    }
                }
            }
        }

        protected void AddResultToLog(object obj)
        {
            if (Output == null) return;
            // BeginInvoke posts to the thread that owns Output, so callers on any thread can log.
            // The entry is added later, not before this method returns.
            Output.Dispatcher.BeginInvoke(new System.Action(() =>
                        Log(obj)));
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Closes and releases the runspace. This is also called from the finalizer.
        /// </summary>
        public void Dispose()
        {
            if (RunSpace != null)
                RunSpace.Dispose();

            GC.SuppressFinalize(this);
        }

        public virtual void Add(TChild item)
        {
            Items.Add(item);
        }

        public virtual void Remove(TChild item)
        {
            Items.Remove(item);
        }

        public Collection<TChild> Items { get; set; }
        #endregion
    }
}
