/*
 * Closes a tab, either the TabItem passed as the parameter or, failing that, the selected tab of
 * the TabControl that raised the command, by removing it from its parent tab control.
 */
using System.Windows.Controls;
using System.Windows.Input;
namespace MDCAdminTool.Commands {
	public class TabClose : CommandBinding {
		public TabClose() {
			Command = App.Current.Resources["TabClose"] as ICommand;
			this.CanExecute += OnCanExecute;
			this.Executed += OnExecuted;
		}
		protected void OnExecuted(object sender, ExecutedRoutedEventArgs e) {
			var tabItem = e.Parameter as TabItem;
			if (tabItem == null) {
				var tabControl = e.Source as TabControl;
				if (tabControl != null)
					tabItem = tabControl.SelectedItem as TabItem;
				if (tabItem == null)
					return;
			}
			var parent = tabItem.Parent as TabControl;
			// A tab with no TabControl parent is left alone.
			if (parent == null) return;
			parent.Items.Remove(tabItem);
		}
		protected void OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}
	}
}
