/*
 * Connection page of the wizard, exposed as a UserControl; DatabaseConnectionStep reads and writes
 * its server, authentication, user and password controls.
 */
using System.Windows;
using System.Windows.Controls;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for DatabaseConnectionView.xaml
    /// </summary>
    public partial class DatabaseConnectionView : UserControl, IWizardView
    {
        public DatabaseConnectionView()
        {
            InitializeComponent();
            Loaded += DatabaseConnectionView_Loaded;
        }

        public bool IsUserControl => true;

        public UserControl AsUserControl()
        {
            return this;
        }

        /// <summary>
        /// Focus is set on Loaded because the server box cannot take keyboard focus before the
        /// control is in the visual tree.
        /// </summary>
        private void DatabaseConnectionView_Loaded(object sender, RoutedEventArgs e)
        {
            ServerName.Focus();
        }
    }
}
