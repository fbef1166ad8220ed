/*
 * Holds the program's shared WPF pieces. The cluster list, tree, output list, tab control and
 * progress bar sit in Application.Properties, and the content templates sit in Resources, each
 * under a string key that the static properties read and write. NewTab opens a tab for a tree
 * item, choosing its template by the item's runtime type. The click handlers for buttons inside
 * those templates go through OnEntity, which takes the entity from the button's DataContext and
 * reports failures in the output list. Each accessor returns null until a matching object is
 * stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MDCAdminTool.Controls;

namespace MDCAdminTool {
	public partial class App : Application {
		/// <summary>
		/// Disposes every cluster on exit; if no Clusters object was stored, nothing is disposed.
		/// </summary>
		protected override void OnExit(ExitEventArgs e) {
			var clusters = this.Properties["Clusters"] as Clusters;
			if (clusters != null) {
				foreach (var cluster in clusters) {
					cluster.Dispose();
				}
			}
		}
		public static Clusters Clusters {
			get { return Current.Properties["Clusters"] as Clusters; }
			set { Current.Properties["Clusters"] = value; }
		}
		public static TreeView Tree {
			get { return Current.Properties["ClustersTreeView"] as TreeView; }
			set { Current.Properties["ClustersTreeView"] = value; }
		}

		public static ListBox Output {
			get { return Current.Properties["Output"] as ListBox; }
			set { Current.Properties["Output"] = value; }
		}
		public static TabControl TabControl {
			get { return Current.Properties["TabControl"] as TabControl; }
			set { Current.Properties["TabControl"] = value; }
		}
		public static PowerShellProgressBar ProgressBar {
			get { return Current.Properties["PowerShellProgressBar"] as PowerShellProgressBar; }
			set { Current.Properties["PowerShellProgressBar"] = value; }
		}
		public static DataTemplate CacheClusterContentTemplate {
			get { return Current.Resources["CacheClusterContentTemplate"] as DataTemplate; }
			set { Current.Resources["CacheClusterContentTemplate"] = value; }
		}
		public static DataTemplate CacheHostContentTemplate {
			get { return Current.Resources["CacheHostContentTemplate"] as DataTemplate; }
			set { Current.Resources["CacheHostContentTemplate"] = value; }
		}
		public static DataTemplate CacheNameContentTemplate {
			get { return Current.Resources["CacheNameContentTemplate"] as DataTemplate; }
			set { Current.Resources["CacheNameContentTemplate"] = value; }
		}
		public static DataTemplate CacheRegionContentTemplate {
			get { return Current.Resources["CacheRegionContentTemplate"] as DataTemplate; }
			set { Current.Resources["CacheRegionContentTemplate"] = value; }
		}
		/// <summary>
		/// The checks are not chained with else, so if an item matched more than one type, the last
		/// matching check would win; any other object, or null, gives null.
		/// </summary>
		public static DataTemplate SelectDataTemplate(Object item) {
			DataTemplate dt = null;
			if (item is CacheCluster) dt = CacheClusterContentTemplate;
			if (item is CacheHost) dt = CacheHostContentTemplate;
			if (item is MdcCache) dt = CacheNameContentTemplate;
			if (item is CacheRegion) dt = CacheRegionContentTemplate;
			return dt;
		}
		public static void NewTab() {
			// Requires Tree to be set, because the selection is read here, before the overload
			// checks Tree for null.
			NewTab(Tree.SelectedItem);
		}
		public static void NewTab(Object item) {
			try {
				var tree = Tree;
				if (tree == null) return;
				var dt = SelectDataTemplate(item);
				if (dt == null) return;
				// The header is the tree's current selection, while the content is the item passed
				// in; a new tab is added on each call, even for an item that already has one.
				var tabItem = new TabItem() { Header = tree.SelectedItem, Content = item, ContentTemplate = dt };
				TabControl.Items.Add(tabItem);
				TabControl.SelectedItem = tabItem;
				tabItem.Focus();
			}
			catch (Exception exc) {
				Output.Items.Add(exc.Message);
			}
		}
		public static void ActionOnUIThread(Action action) {
			// Invoke runs the action synchronously on the UI thread, so the caller waits until it
			// finishes.
			Current.Dispatcher.Invoke(action);
		}

		#region Content template handlers
		/// <summary>
		/// Runs the action on the entity of the clicked button (its DataContext, the tab's
		/// content). Failures go to the output list so a button never takes the program down.
		/// </summary>
		static void OnEntity<T>(object sender, Action<T> action) where T : class {
			// The cast sits outside the try, so a sender that is not a FrameworkElement throws to
			// the caller; a DataContext of another type just makes the handler do nothing.
			var entity = ((FrameworkElement)sender).DataContext as T;
			if (entity == null) return;
			try {
				action(entity);
			}
			catch (Exception exc) {
				if (Output != null) Output.Items.Add(new ErrorMessage { Message = exc.Message });
			}
		}

		void ClusterStart_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheCluster>(sender, cluster => cluster.Start());
		}
		void ClusterStop_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheCluster>(sender, cluster => cluster.Stop());
		}

		void HostSave_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheHost>(sender, host => host.SaveConfig());
		}
		void HostStart_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheHost>(sender, host => host.Start());
		}
		void HostStop_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheHost>(sender, host => host.Stop());
		}
		void HostRestart_Click(object sender, RoutedEventArgs e) {
			// Through a CacheHost reference, so the host's own Restart runs.
			OnEntity<CacheHost>(sender, host => host.Restart());
		}
		void HostStatistics_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheHost>(sender, host => host.LoadStatistics());
		}
		void HostNewCache_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheHost>(sender, host => {
				var win = new Controls.NewCacheNameWin() { Owner = Current.MainWindow };
				win.ShowDialog();
				// Closing the dialog without Create leaves CacheName empty.
				if (!String.IsNullOrEmpty(win.CacheName))
					host.AddCacheName(win.CacheName, win.IsHighAvailability, win.NotificationsEnabled, win.Eviction, win.TTL, win.NotExpirable);
				win.Close();
			});
		}

		void CacheSave_Click(object sender, RoutedEventArgs e) {
			OnEntity<MdcCache>(sender, cache => cache.SaveConfig());
		}
		void CacheStatistics_Click(object sender, RoutedEventArgs e) {
			OnEntity<MdcCache>(sender, cache => cache.LoadStatistics());
		}
		/// <summary>
		/// The region's name box and eviction box sit in the button's own panel.
		/// </summary>
		void CacheAddRegion_Click(object sender, RoutedEventArgs e) {
			OnEntity<MdcCache>(sender, cache => {
				var panel = ((FrameworkElement)sender).Parent as Panel;
				if (panel == null) return;
				// Only the first TextBox and the first CheckBox among the panel's direct children
				// are used.
				var tbName = panel.Children.OfType<TextBox>().FirstOrDefault();
				var cbEviction = panel.Children.OfType<CheckBox>().FirstOrDefault();
				if (tbName == null || String.IsNullOrWhiteSpace(tbName.Text)) return;
				// The name is trimmed, so "  orders " becomes "orders"; an unchecked or
				// indeterminate box gives false.
				cache.AddRegion(tbName.Text.Trim(), cbEviction != null && cbEviction.IsChecked == true);
				// The box is cleared only after AddRegion returns; if it throws, the text stays
				// for another try.
				tbName.Clear();
			});
		}
		void CacheRemove_Click(object sender, RoutedEventArgs e) {
			OnEntity<MdcCache>(sender, cache => cache.Parent.Remove(cache));
		}

		void RegionRemove_Click(object sender, RoutedEventArgs e) {
			OnEntity<CacheRegion>(sender, region => ((MdcCache)region.Parent).Remove(region));
		}
		#endregion
	}
}
