/*
 * Full-image page used for the welcome and completion screens. It is its own DataContext, so its
 * XAML binds to StepTitle and StepDescription. The constructor seeds these with the welcome text,
 * and steps such as CompleteStep overwrite them.
 */
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for FullImageControl.xaml
    /// </summary>
    public partial class FullImageControl : UserControl, IWizardView
    {
        public FullImageControl()
        {
            InitializeComponent();
            DataContext = this;

            StepTitle = "Welcome to the WinRecs 3.0 Database Update Wizard";
            StepDescription = "The Database Update Wizard will update the LORLANIX WinRecs 3.0 database on your server. Click \"Next\" to continue or \"Cancel\" to exist the Database Update Wizard.";
        }

        public bool IsUserControl => true;

        public UserControl AsUserControl()
        {
            return this;
        }

        public string StepTitle { get; set; }
        public string StepDescription { get; set; }

        /// <summary>
        /// Hands the link's absolute URI to Process.Start and marks the event handled, so the
        /// hyperlink does not also try to navigate.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
