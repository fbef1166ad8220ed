/*
 * Checks that the program's converters read what the caching snap-in's cmdlets return, run against
 * a sample XML cluster configuration. Each test gets a fresh instance, so the constructor
 * reconnects the snap-in first. Run then opens its own runspace for every cmdlet call. Results are
 * passed straight to the static converters on CacheHost and MdcCache, and the tests assert on the
 * converted values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Runtime.CompilerServices;
using MDCAdminTool;
using MDCAdminTool.Classes;
using Microsoft.Data.Caching;
using Xunit;

namespace MDCAdminTool.Tests
{
    /// <summary>
    /// The snap-in's results, read by the program's converters. The cluster is the sample file the
    /// README connects to; state lives in the process, so these run in one class, in sequence.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// Resolved against the test output directory, so the sample configuration has to be copied
        /// next to the test assembly.
        /// </summary>
        private static readonly string SampleCluster = Path.Combine(AppContext.BaseDirectory, "SampleCluster.config");

        /// <summary>
        /// Runs one cmdlet in a runspace opened as PowerShellBase opens it.
        /// </summary>
        private static Collection<PSObject> Run(string commandName, Dictionary<string, object> parameters = null)
        {
            PSSnapInException warning;
            RunspaceConfiguration configuration = RunspaceConfiguration.Create();
            configuration.AddPSSnapIn("Microsoft.Data.Caching.Commands", out warning);
            Runspace runspace = RunspaceFactory.CreateRunspace(configuration);
            runspace.Open();
            var command = new Command(commandName);
            // A null parameter set becomes an empty one, so the cmdlet runs with no arguments.
            foreach (var parameter in parameters ?? new Dictionary<string, object>())
            {
                command.Parameters.Add(new CommandParameter(parameter.Key, parameter.Value));
            }
            Pipeline pipeline = runspace.CreatePipeline();
            pipeline.Commands.Add(command);
            // Callers index the result with [0], so a cmdlet that returns nothing fails there with
            // ArgumentOutOfRangeException rather than in an assertion.
            return pipeline.Invoke();
        }

        /// <summary>
        /// xUnit builds a new instance for every fact, so this points the snap-in at the sample
        /// cluster before each test.
        /// </summary>
        public ConverterTests()
        {
            Run("Use-CacheCluster", new Dictionary<string, object> { { "Provider", "XML" }, { "ConnectionString", SampleCluster } });
        }

        [Fact]
        public void StatisticsCountWhatTheClientAdded()
        {
            var cache = new DataCacheFactory(new[] { new DataCacheServerEndpoint("cache01", 22233, "DistributedCacheService") }).GetCache("default");
            // A fresh GUID key keeps Add from meeting a key already stored by an earlier run.
            cache.Add(Guid.NewGuid().ToString(), "value");
            var host = new Dictionary<string, object> { { "HostName", "cache01" }, { "CachePort", 22233 } };

            HostCacheStats hostStats = CacheHost.BuildHostCacheStats(Run("Get-CacheStatistics", host))[0];
            NamedCacheStats cacheStats = MdcCache.BuildNamedCacheStats(Run("Get-CacheStatistics", new Dictionary<string, object> { { "CacheName", "default" } }))[0];

            // With a single named cache on the host, the host's item count has to equal that
            // cache's. The count is checked as at least one because items from earlier runs may
            // still be stored.
            Assert.Equal(1, hostStats.NamedCacheCount);
            Assert.True(cacheStats.ItemCount >= 1);
            Assert.Equal(cacheStats.ItemCount, hostStats.ItemCount);
        }

        [Fact]
        public void ConfigsConvertAndTheEvictionTextParses()
        {
            var host = new Dictionary<string, object> { { "HostName", "cache01" }, { "CachePort", 22233 } };

            HostConfig hostConfig = CacheHost.ConvertPSObjectToHostConfig(Run("Get-CacheConfig", host)[0]);
            CacheConfig cacheConfig = MdcCache.ConvertPSObjectToCacheConfig(Run("Get-CacheConfig", new Dictionary<string, object> { { "CacheName", "default" } })[0]);

            Assert.Equal("cache01", hostConfig.HostName);
            Assert.Equal(22233, hostConfig.CachePort);
            // EvictionType comes back as text. Enum.Parse throws if the text does not name an
            // Eviction member.
            Assert.Equal(Eviction.LRU, (Eviction)Enum.Parse(typeof(Eviction), cacheConfig.EvictionType));
            Assert.Equal(10, cacheConfig.TTL);
        }

        /// <summary>
        /// CacheHost.Add(MdcCache) sends these parameters to New-Cache: the cache is created with
        /// the TTL, expiry, eviction and secondaries the user chose.
        /// </summary>
        [Fact]
        public void NewCacheTakesTheChosenSettings()
        {
            // GetUninitializedObject skips constructors, so only the properties set below hold
            // values and every other field keeps its default.
            var cache = (MdcCache)RuntimeHelpers.GetUninitializedObject(typeof(MdcCache));
            cache.Name = "orders";
            cache.TTL = 30;
            cache.NotExpirable = true;
            cache.Eviction = Eviction.LRU;
            cache.IsHighAvailability = true;
            var host = RuntimeHelpers.GetUninitializedObject(typeof(CacheHost));
            // The private InitNewCacheParam is found by name. If it is renamed, GetMethod returns
            // null and Invoke throws NullReferenceException.
            var parameters = (Dictionary<string, object>)typeof(CacheHost)
                .GetMethod("InitNewCacheParam", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(host, new object[] { cache });
            var name = new Dictionary<string, object> { { "CacheName", "orders" } };

            Run("New-Cache", parameters);
            CacheConfig config = MdcCache.ConvertPSObjectToCacheConfig(Run("Get-CacheConfig", name)[0]);
            // Removing the cache before the assertions means a failed assertion does not leave
            // "orders" in the cluster for the next run.
            Run("Remove-Cache", name);

            Assert.Equal(30, config.TTL);
            // NotExpirable = true is expected to come back as IsExpirable false. Likewise,
            // IsHighAvailability = true is expected to give one secondary.
            Assert.False(config.IsExpirable);
            Assert.Equal("LRU", config.EvictionType);
            Assert.Equal(1, config.Secondaries);
        }

        [Fact]
        public void AFieldOfAnotherTypeThrows()
        {
            // ItemCount is an int here while the other counts are long. The test expects the
            // converter to reject the mismatched type rather than widen it.
            var stats = new PSObject(new { ItemCount = 1, MissCount = 0L, RegionCount = 0L, RequestCount = 0L, Size = 0L });

            Assert.Throws<InvalidCastException>(() => MdcCache.ConvertPSObjectToNamedCacheStats(stats));
        }

        [Fact]
        public void NoResultGivesNoStatistics()
        {
            // A null result collection gives an empty list, not an exception.
            Assert.Empty(MdcCache.BuildNamedCacheStats(null));
            Assert.Empty(CacheHost.BuildHostCacheStats(null));
        }
    }
}
