namespace MDCAdminTool.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to CommandTooltip.resx: one tooltip per cmdlet, keyed by the cmdlet's
    /// name without its hyphen (Start-CacheHost -> StartCacheHost).
    /// </summary>
    internal class CommandTooltip
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("MDCAdminTool.Properties.CommandTooltip", typeof(CommandTooltip).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }
    }
}
