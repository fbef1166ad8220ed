/*
 * Command binding that lets the user pick a .config file and writes the chosen path into the text
 * box that raised the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace MDCAdminTool.Commands {
	public class OpenFileDialog : CommandBinding {
		public OpenFileDialog() {
			Command = App.Current.Resources["OpenFileDialog"] as ICommand;
			this.CanExecute += OnCanExecute;
			this.Executed += OnExecuted;
		}
		protected void OnExecuted(object sender, ExecutedRoutedEventArgs e) {
			var txb = e.Source as TextBox;

			var dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.DefaultExt = ".config";
			dlg.Filter = "Text documents (.config)|*.config";
			// ShowDialog returns a nullable bool, and only true (a file chosen) updates the box;
			// cancelling, or a source that is not a TextBox, leaves everything unchanged, though
			// the dialog still shows.
			var result = dlg.ShowDialog();
			if (txb != null && result == true) {
				txb.Text = dlg.FileName;
				txb.Focus();
			}
		}

		private void OpenXmlTabItem(TextBox txb) {
			var tabItem = new TabItem() { Header = "ConfigCacheName File" };
			tabItem.ContentTemplate = Application.Current.FindResource("XMLContentTemplate") as DataTemplate;
			var frame = tabItem.FindName("frame") as Frame;
			if (frame != null)
				frame.Navigate(new System.Uri(txb.Text));

			var tabControl = App.Current.Properties["TabControl"] as TabControl;
			if (tabControl != null)
				tabControl.Items.Add(tabItem);
		}
		protected void OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
			e.CanExecute = true;
		}
	}
}
