/*
 * Database selection page, plus a one-way converter that turns the chosen authentication text into
 * a bool that is true only for the SQL Server Authentication option.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    [ValueConversion(typeof(string), typeof(bool))]
    class SqlAuthenticationConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exact, case-sensitive match: any other text, or null, gives false, and a value that
            // is not a string fails the cast.
            return (string) value == "SQL Server Authentication";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
    /// <summary>
    /// Interaction logic for DatabseSelectionView.xaml
    /// </summary>
    public partial class DatabseSelectionView : UserControl, IWizardView
    {
        public DatabseSelectionView()
        {
            InitializeComponent();
            Loaded += DatabseSelectionView_Loaded;
        }

        public bool IsUserControl => true;

        public UserControl AsUserControl()
        {
            return this;
        }

        /// <summary>
        /// Puts the cursor in the database name box once the page has been shown.
        /// </summary>
        private void DatabseSelectionView_Loaded(object sender, RoutedEventArgs e)
        {
            DatabaseName.Focus();
        }
    }
}
