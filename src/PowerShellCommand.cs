/*
 * Holds one logged cmdlet call, a name plus optional parameters, and renders it as command-line
 * text. That text serves ToString and error detection, and the first two name segments form a key
 * for a tooltip in the CommandTooltip resources.
 */
using System.Collections.Generic;
using System.Text;

namespace MDCAdminTool
{
    public class PowerShellCommand
    {
        #region Member Variables

        string commandName;
        Dictionary<string, object> parameters;

        #endregion

        #region Property

        public string CommandName
        {
            get { return commandName; }
            set { commandName = value; }
        }

        public Dictionary<string, object> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        /// <summary>
        /// For example, CommandName Get-CacheConfig with CacheName a renders as "Get-CacheConfig
        /// -CacheName  a ", and each value uses its own ToString.
        /// </summary>
        public string Command
        {
            get
            {
                StringBuilder s = new StringBuilder();
                s.AppendFormat("{0} ", this.CommandName);

                if (Parameters != null)
                {
                    foreach (KeyValuePair<string, object> param in Parameters)
                    {
                        s.AppendFormat(" -{0}  {1} ", param.Key, param.Value);
                    }
                }
                return s.ToString();
            }
        }

        public string Tooltip
        {
            get
            {
                // CommandName needs at least one hyphen. The first two segments are joined into
                // the resource key, so Get-CacheConfig gives GetCacheConfig.
                string[] words = this.CommandName.Split('-');
                string key = string.Format("{0}{1}", words[0], words[1]);
                return Properties.CommandTooltip.ResourceManager.GetString(key, Properties.CommandTooltip.Culture);
            }
        }

        public bool IsError
        {
            get
            {
                // Searches the whole rendered text, so parameter names or values containing
                // ErrorCode also count.
                return Command.Contains("ErrorCode");
            }
        }

        #endregion

        #region Public Method

        public override string ToString()
        {
            return Command;
        }


        #endregion
    }
}
