/*
 * Confirmation page of the wizard that only exposes itself as a UserControl; ConfirmInstallStep
 * writes the message into its ConfirmationTextBox.
 */
using System.Windows.Controls;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for ConfirmInstallView.xaml
    /// </summary>
    public partial class ConfirmInstallView : UserControl, IWizardView
    {
        public ConfirmInstallView()
        {
            InitializeComponent();
        }

        public bool IsUserControl => true;

        public UserControl AsUserControl()
        {
            return this;
        }
    }
}
