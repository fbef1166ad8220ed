namespace MDCAdminTool.Controls.Cache_Cluster
{
    using System.Windows.Controls;

    /// <summary>
    /// The header of a tab opened by a command (see AddTabCommandBindingBase.AddNewTab); shows its
    /// Title.
    /// </summary>
    public partial class TabHeader : UserControl
    {
        #region Constructors and Destructor
        public TabHeader()
        {
            this.InitializeComponent();
        }
        #endregion Constructors and Destructor

        #region Public Properties
        /// <summary>
        /// The text of the header; stored in the TextBlock itself.
        /// </summary>
        public string Title
        {
            get { return this.tbTitle.Text; }
            set { this.tbTitle.Text = value; }
        }
        #endregion Public Properties
    }
}
