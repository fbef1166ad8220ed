/*
 * Checks how PowerShellCommand shows a command in the output list: its display text, the tooltip
 * found from the cmdlet name, and whether the text counts as an error. The tests build commands
 * directly and assert on ToString, Tooltip and IsError.
 */
using System;
using System.Collections.Generic;
using MDCAdminTool;
using Xunit;

namespace MDCAdminTool.Tests
{
    /// <summary>
    /// The output list shows each command as its text, with the cmdlet's tooltip from the
    /// resources; error text marks it as an error.
    /// </summary>
    public class PowerShellCommandTests
    {
        [Fact]
        public void CommandShowsItsParametersAndTheCmdletsTooltip()
        {
            var command = new PowerShellCommand
            {
                CommandName = "Get-CacheConfig",
                Parameters = new Dictionary<string, object> { { "CacheName", "default" } }
            };

            // Each parameter is written as two spaces, its name with a hyphen, two spaces, its
            // value and a trailing space. For example, "Get-CacheConfig" + "  -CacheName" + "
            // default" + " ".
            Assert.Equal("Get-CacheConfig  -CacheName  default ", command.ToString());
            Assert.Equal("Reads the configuration of a cache host or of a named cache.", command.Tooltip);
            Assert.False(command.IsError);
        }

        [Fact]
        public void EveryCmdletTheProgramInvokesHasATooltip()
        {
            // This list has to match the cmdlets the program calls. A new cmdlet needs its own
            // tooltip resource or this test fails.
            string[] cmdlets =
            {
                "Use-CacheCluster", "Get-CacheHost", "Start-CacheCluster", "Stop-CacheCluster",
                "Get-CacheClusterHealth", "Get-CacheClusterSecurity", "Set-CacheClusterSecurity",
                "Start-CacheHost", "Stop-CacheHost", "Get-CacheConfig", "Set-CacheConfig",
                "Get-CacheStatistics", "Get-Cache", "New-Cache", "Remove-Cache", "Get-CacheRegion"
            };
            foreach (string cmdlet in cmdlets)
            {
                // Passing the cmdlet name as the message makes a failure say which tooltip is
                // missing.
                Assert.False(string.IsNullOrEmpty(new PowerShellCommand { CommandName = cmdlet }.Tooltip), cmdlet);
            }
        }

        [Fact]
        public void ErrorCodeInTheTextMarksAnError()
        {
            // Error text is carried in CommandName, and IsError is expected to be true for text
            // containing an ErrorCode marker.
            var command = new PowerShellCommand { CommandName = "ErrorCode<ERRCAdmin010>:the host is not part of the cluster." };

            Assert.True(command.IsError);
        }

        [Fact]
        public void TooltipOfATextWithoutHyphenThrows()
        {
            var command = new PowerShellCommand { CommandName = "DataCache.CreateRegion( orders , True )" };

            // Text without a hyphen makes the tooltip lookup throw, so it relies on a hyphen in
            // the command text.
            Assert.Throws<IndexOutOfRangeException>(() => command.Tooltip);
        }
    }
}
