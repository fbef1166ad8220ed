/*
 * Collects the settings for a new cache. The button handler copies each control's value into a
 * public property, then hides the window so the values stay readable on this instance. If any
 * conversion fails, the error is added to the shared output list, the name is cleared and the
 * window stays open.
 */
using System;
using MDCAdminTool.Classes;
using System.Management.Automation;
using System.Windows.Controls;
using System.Windows;
using System.Drawing.Imaging;
using System.Windows.Threading;
namespace MDCAdminTool.Controls
{
    /// <summary>
    /// Interaction logic for NewCacheNameWin.xaml
    /// </summary>
    public partial class NewCacheNameWin : Window
    {
        #region Public Properties
        public string CacheName { get; set; }
        public bool IsHighAvailability { get; set; }
        public bool NotificationsEnabled { get; set; }
        public Eviction Eviction { get; set; }
        public int TTL { get; set; }
        public Boolean NotExpirable { get; set; }
        #endregion
        #region Constructor
        public NewCacheNameWin()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        private void Newbtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CacheName = this.tbName.Text;
                // Unboxing throws if nothing is selected, which sends control to the catch.
                this.IsHighAvailability = (bool)tbIsHighAvailability.SelectedItem;
                // Convert.ToInt16 throws on non-numeric text or values outside -32768..32767.
                this.TTL = Convert.ToInt16(this.tbTTL.Text);
                // The property holds the inverse of the selection, so selecting true means the
                // cache expires.
                this.NotExpirable = !((bool)tbIsExpirable.SelectedItem);
                this.Eviction = (Eviction)tbEviction.SelectedItem;
                this.NotificationsEnabled = (bool)tbNotificationsEnabled.SelectedItem;
            }
            catch (Exception exc)
            {
                // The window stays open to correct the value; no name means closing it adds no cache.
                this.CacheName = null;
                App.Output.Items.Add(new ErrorMessage { Message = exc.Message });
                return;
            }
            // Hiding rather than closing keeps this instance and its properties readable.
            this.Hide();
        }

        #endregion
    }
}
