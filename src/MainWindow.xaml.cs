using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MDCAdminTool {
	/// <summary>
	/// The one window: cluster file row, cluster tree, tabs, output list and progress bar.
	/// </summary>
	public partial class MainWindow : Window {
		public MainWindow() {
			InitializeComponent();

			// Registered before the command bindings are built, since some of them read these
			// properties when constructed.
			App.Tree = tvClusters;
			App.Output = lbOutput;
			App.TabControl = tcTabs;
			App.ProgressBar = pbPowerShell;
			App.Clusters = new Clusters();
			tvClusters.ItemsSource = App.Clusters;

			CommandBindings.Add(new Commands.AddDataCacheItem());
			CommandBindings.Add(new Commands.CollectionClear());
			CommandBindings.Add(new Commands.ConfigCacheHost());
			CommandBindings.Add(new Commands.ConfigCacheName());
			CommandBindings.Add(new Commands.CopyCommand());
			CommandBindings.Add(new Commands.GetCacheClusterHealth());
			CommandBindings.Add(new Commands.ManageClusterSecurity());
			CommandBindings.Add(new Commands.OpenFileDialog());
			CommandBindings.Add(new Commands.RegionCacheName());
			CommandBindings.Add(new Commands.SearchDataCache());
			CommandBindings.Add(new Commands.TabClose());
		}

		/// <summary>
		/// The cluster file in the text box becomes a cluster in the tree.
		/// </summary>
		void Connect_Click(object sender, RoutedEventArgs e) {
			string path = tbClusterFile.Text.Trim();
			if (String.IsNullOrEmpty(path)) return;
			try {
				App.Clusters.Add(new CacheCluster(path));
			}
			catch (Exception exc) {
				App.Output.Items.Add(new ErrorMessage { Message = exc.Message });
			}
		}

		void Tree_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			App.NewTab();
		}
	}
}
