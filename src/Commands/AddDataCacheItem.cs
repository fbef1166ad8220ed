/*
 * Command binding that shows a dialog and adds items either to the cache given as the command
 * parameter or to the parent cache of a given region, as one key/value pair or as a number of
 * generated items.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Mirodor.Client;
namespace MDCAdminTool.Commands {
	public class AddDataCacheItem : CommandBinding {
		public AddDataCacheItem() {
			Command = App.Current.Resources["AddDataCacheItemCommand"] as ICommand;
			this.CanExecute += OnCanExecute;
			this.Executed += OnExecuted;
		}
		protected void OnExecuted(object sender, ExecutedRoutedEventArgs e) {
			var cache = e.Parameter as MdcCache;
			CacheRegion region = null;
			if (cache == null) {
				region = e.Parameter as CacheRegion;
				// An item for a region goes to its parent cache as a whole, not into the region.
				if (region != null) cache = region.Parent as MdcCache;
			}
			if (cache != null) {
				var addDataCacheItemWin = new Controls.AddDataCacheItem();
				try {
					addDataCacheItemWin.ShowDialog();
					if (addDataCacheItemWin.IsSave) {
						string key = addDataCacheItemWin.Key;
						string value = addDataCacheItemWin.Value;
						// A single add needs both key and value to be non-empty; otherwise the
						// Number field is used.
						if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value)) {
							var dataCache = CacheClientFactory.GetCache(cache);
							if (dataCache != null)
								dataCache.Add(key, value);
						}
						else if (!String.IsNullOrEmpty(addDataCacheItemWin.Number)) {
							// Non-numeric text throws here; the catch below reports it in the output list.
							int number = Convert.ToInt32(addDataCacheItemWin.Number);
							var dataCache = CacheClientFactory.GetCache(cache);
							if (dataCache != null)
								for (int i = 0; i < number; i++) {
									// Each item gets a fresh GUID string as its key and its index
									// as its value, so Number "3" adds three items with values 0,
									// 1 and 2; zero or a negative number adds none.
									dataCache.Add(Convert.ToString(Guid.NewGuid()), i);
								}
						}
					}
				}
				catch (Exception exc) {
					App.Output.Items.Add(new ErrorMessage { Message = exc.Message });
				}
				addDataCacheItemWin.Close();
			}
		}
		protected void OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}
	}
}
