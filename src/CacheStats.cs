/*
 * Plain serializable holders of cache counters; the two subclasses add nothing but a distinct
 * type, which ToString shows through GetType().Name.
 */
using System;
namespace MDCAdminTool {
	[Serializable]
	public class CacheStats {
		long _itemCount;
		public long ItemCount {
			get { return _itemCount; }
			set { _itemCount = value; }
		}

		long _missCount;
		public long MissCount {
			get { return _missCount; }
			set { _missCount = value; }
		}

		long _namedCacheCount;
		public long NamedCacheCount {
			get { return _namedCacheCount; }
			set { _namedCacheCount = value; }
		}

		long _regionCount;
		public long RegionCount {
			get { return _regionCount; }
			set { _regionCount = value; }
		}

		long _requestCount;
		public long RequestCount {
			get { return _requestCount; }
			set { _requestCount = value; }
		}

		long _size;
		public long Size {
			get { return _size; }
			set { _size = value; }
		}

		public override string ToString() {
			// For a HostCacheStats with 5 items and 2 regions, the text starts "HostCacheStats: 5
			// items, 2 regions"; NamedCacheCount is not part of the text.
			return string.Format("{0}: {1} items, {2} regions, {3} requests, {4} misses, {5} bytes",
				GetType().Name, ItemCount, RegionCount, RequestCount, MissCount, Size);
		}
	}

	[Serializable]
	public class HostCacheStats : CacheStats {
	}

	/// <summary>
	/// Statistics of one named cache.
	/// </summary>
	[Serializable]
	public class NamedCacheStats : CacheStats {
	}
}
