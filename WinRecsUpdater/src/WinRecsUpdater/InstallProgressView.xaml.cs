/*
 * WPF progress page that shows a percentage bar and a status line, both set through
 * NotifyProgress.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for InstallProgressView.xaml
    /// </summary>
    public partial class InstallProgressView : UserControl, IInstallProgressWizardView
    {
        public InstallProgressView()
        {
            InitializeComponent();
        }

        public bool IsUserControl => true;

        public UserControl AsUserControl()
        {
            return this;
        }

        public void NotifyProgress(int progressPercent, string progressMessage, bool isError = false)
        {
            // The brushes are never set back, so after one error report the bar and the message
            // stay red for every later update.
            if (isError)
            {
                UpdateProgress.Foreground = Brushes.Red;
                StatusMessage.Foreground = Brushes.Red;
            }

            UpdateProgress.Value = progressPercent;
            StatusMessage.Text = progressMessage;

        }
    }
}
