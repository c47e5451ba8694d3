/*
 * Banner header with a title and sub-title that have default texts; the control is its own
 * DataContext, so its XAML binds straight to these plain, non-notifying properties.
 */
using System.Windows.Controls;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for BannerControl.xaml
    /// </summary>
    public partial class BannerControl : UserControl
    {
        public string BannerTitle { get; set; } = "This is the Banner Title";
        public string BannerSubTitle { get; set; } = "Put sub-title or description of user action here";

        public BannerControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
