/*
 * Copies the clicked list item to the clipboard: OriginalSource must itself be a ListBoxItem with
 * content, and that content's ToString result becomes the clipboard text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace MDCAdminTool.Commands {
	public class CopyCommand : CommandBinding {
		public CopyCommand() {
			Command = App.Current.Resources["CopyCommand"] as ICommand;
			this.CanExecute += OnCanExecute;
			this.Executed += OnExecuted;
		}
		protected void OnExecuted(object sender, ExecutedRoutedEventArgs e) {
			var item = e.OriginalSource as ListBoxItem;
			if (item == null || item.Content == null) return;
			Clipboard.SetText(item.Content.ToString());
		}
		protected void OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}
	}
}
