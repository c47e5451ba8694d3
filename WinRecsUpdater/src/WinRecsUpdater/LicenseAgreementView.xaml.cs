/*
 * License page that loads an RTF agreement from the assembly's embedded resources into its rich
 * text box and tracks whether the user accepted it. Checking a radio button recomputes IsValid and
 * raises ValidateStateChanged, so listeners can read the new value.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for LicenseAgreementView.xaml
    /// </summary>
    public partial class LicenseAgreementView : UserControl, IWizardView
    {
        /// <summary>
        /// Manifest resource name; it must match the embedded file's name including its namespace
        /// prefix, or no stream is returned.
        /// </summary>
        private const string EULA_RESOURCE_NAME = @"WinRecs.Updater.Resources.LORLANIX WR3 2016 License.rtf";
        public event EventHandler ValidateStateChanged;

        public LicenseAgreementView()
        {
            InitializeComponent();
            LoadEulaFile();
        }

        public bool IsUserControl => true;

        public UserControl AsUserControl()
        {
            return this;
        }

        public bool IsValid { get; private set; }
        private void LoadEulaFile()
        {
            // Existing blocks are cleared first, and then the whole document range is replaced by
            // the parsed RTF.
            this.EulaTextBox.Document.Blocks.Clear();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(EULA_RESOURCE_NAME))
            {
                FlowDocument document = this.EulaTextBox.Document;
                TextRange textRange = new TextRange(document.ContentStart, document.ContentEnd);
                textRange.Load(stream, DataFormats.Rtf);
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit true accepts; false or null both
            // mark the page invalid.
            if (AcceptRadioButton.IsChecked == true)
            {
                IsValid = true;
            }
            else
            {
                IsValid = false;
            }
            OnValidateStateChanged();
        }

        private void OnValidateStateChanged()
        {
            ValidateStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
