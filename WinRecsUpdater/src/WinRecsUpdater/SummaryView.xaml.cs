/*
 * Summary page of the wizard; IsDocumentEnabled lets hyperlinks and other elements inside the rich
 * text document respond to the user.
 */
using System.Windows.Controls;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for SummaryView.xaml
    /// </summary>
    public partial class SummaryView : UserControl, IWizardView
    {
        public SummaryView()
        {
            InitializeComponent();

            SummaryTextBox.IsDocumentEnabled = true;
        }

        public bool IsUserControl => true;

        public UserControl AsUserControl()
        {
            return this;
        }
    }
}
