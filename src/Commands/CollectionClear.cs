/*
 * Clears the items of the list box that raised the command; any other source is ignored, and
 * CanExecute is always true.
 */
using System.Windows.Controls;
using System.Windows.Input;
namespace MDCAdminTool.Commands {
	public class CollectionClear : CommandBinding {
		public CollectionClear() {
			Command = App.Current.Resources["CollectionClear"] as ICommand;
			this.CanExecute += OnCanExecute;
			this.Executed += OnExecuted;
		}
		protected void OnExecuted(object sender, ExecutedRoutedEventArgs e) {
			var listBox = e.Source as ListBox;
			if (listBox == null) return;
			listBox.Items.Clear();
		}
		protected void OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}
	}
}
