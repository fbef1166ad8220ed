using Microsoft.Data.Caching;
using MDCAdminTool;

namespace Mirodor.Client
{
    /// <summary>
    /// Opens the client API's DataCache for a named cache, through the host that the cache was
    /// listed under.
    /// </summary>
    public static class CacheClientFactory
    {
        public static DataCache GetCache(MdcCache cache)
        {
            CacheHost host = cache.Parent;
            var factory = new DataCacheFactory(new[] { new DataCacheServerEndpoint(host.Name, host.CachePort, host.ServiceName) });
            return factory.GetCache(cache.Name);
        }
    }
}
