/*
 * Connection step that fills the server list from a network search, copies settings between the
 * view and WizardModel, and advances only after Model.TestConnection succeeds. The server combo
 * first holds a placeholder, and a BackgroundWorker runs the search off the UI thread and swaps in
 * the sorted results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Windows;
using System.Windows.Controls;
using WinRecs.Updater.Model;

namespace WinRecsUpdater.ViewModels
{
    public class DatabaseConnectionStep : WizardStep
    {
        private DatabaseConnectionView view;
        /// <summary>
        /// Set by any PasswordChanged event; LoadModel clears it after writing the mask, so only
        /// the user's own edits count.
        /// </summary>
        bool passwordChanged;
        const string INITIALIZING = "Loading...";

        public DatabaseConnectionStep(DatabaseConnectionView view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
        {
            this.view = view;
            this.view.Password.PasswordChanged += Password_PasswordChanged;
            this.view.TestConnection.Click += TestConnection_Click;

            InitializeServerNames();
            FillServerNamesAsync();
        }

        private void InitializeServerNames()
        {
            view.ServerName.Items.Clear();
            view.ServerName.Items.Add(INITIALIZING);
        }

        private void FillServerNamesAsync()
        {
            if (view.ServerName.ItemsSource != null)
            {
                //Already initialized, no need to do this anymore
                return;
            }

            // The search starts only while the placeholder added by InitializeServerNames is the
            // first item.
            if (view.ServerName.Items.Count > 0 && view.ServerName.Items[0].ToString() == INITIALIZING)
            {
                BackgroundWorker bgWorker = new BackgroundWorker();
                bgWorker.DoWork += (object sender, DoWorkEventArgs e) => e.Result = GetLocalSqlServerInstances();
                // RunWorkerCompleted comes back on the UI thread that started the worker, so the
                // combo can be changed directly.
                bgWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                {
                    // A failed search leaves the list empty; reading Result would rethrow its error.
                    var servers = e.Error == null ? e.Result as string[] : new string[0];
                    var control = view.ServerName;
                    if (control.ItemsSource == null)
                    {
                        // Items must be empty before ItemsSource is set, and clearing also removes
                        // the placeholder.
                        control.Items.Clear();
                        control.ItemsSource = servers;
                    }
                };
                bgWorker.RunWorkerAsync();
            }
        }

        private string[] GetLocalSqlServerInstances()
        {
            DataTable instances = SqlDataSourceEnumerator.Instance.GetDataSources();
            List<string> list = new List<string>();
            
            foreach (DataRow instance in instances.Rows)
            {
                var server = instance.ItemArray[0];
                // A null instance name means the default instance, so only the host is used; host
                // SRV1 with instance SQLEXPRESS becomes SRV1\SQLEXPRESS.
                var serverInstance = instance.ItemArray[1] == DBNull.Value ? "" : "\\" + instance.ItemArray[1];
                var combined = server + serverInstance ?? "";
                list.Add(combined);
            }
            list.Sort();
            return list.ToArray();
        }

        protected override void LoadModel()
        {
            this.view.ServerName.Text = Model.ServerName;
            // Relies on combo positions matching AuthenticationType values: item 0 LORLANIX, item 1
            // Windows, item 2 SQL Server.
            this.view.AuthenticationType.SelectedIndex = (int)Model.Authentication;
            this.view.UserName.Text = Model.UserName;

            if (Model.Password != null)
            {
                // A fixed mask stands for the stored password. Setting it fires PasswordChanged,
                // so the flag is reset afterwards and the mask is never saved.
                this.view.Password.Password = "********";
                passwordChanged = false;
            }
        }

        protected override void SaveModel(out bool cancel)
        {
            cancel = false;
            Model.ServerName = this.view.ServerName.Text;
            // With nothing selected, SelectedIndex is -1 and is cast unchanged.
            Model.Authentication = (AuthenticationType)this.view.AuthenticationType.SelectedIndex;
            Model.UserName = this.view.UserName.Text;
            // An unedited box keeps the model's existing password.
            if (passwordChanged)
                Model.Password = this.view.Password.Password;
        }

        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            passwordChanged = true;
        }

        private void TestConnection_Click(object sender, RoutedEventArgs e)
        {
            TestConnection(false);
        }

        public override bool CanCancel()
        {
            return true;
        }

        public override bool CanMoveBack()
        {
            return true;
        }

        public override bool CanMoveNext()
        {
            return true;
        }

        protected override IWizardStep GetBackStep()
        {
            return factory.LicenseAgreementStep();
        }

        protected override IWizardStep GetNextStep()
        {
            // A failed test keeps the wizard on this step.
            return TestConnection(true) ? factory.DatabaseSelectionStep() : this;
        }

        /// <summary>
        /// Saves the on-screen entries to the model first, so the test uses them. The success box
        /// appears only for the Test button, while the failure box appears on every failure.
        /// </summary>
        private bool TestConnection(bool suppressSuccess)
        {
            bool noCare;
            SaveModel(out noCare);
            if(IsValidConnection())
            {
                if (!suppressSuccess)
                {
                    MessageBox.Show("Success!", "Success!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                return true;
            }
            else
            {
                MessageBox.Show("Unable to connect to the specified SQL Server with the authentication provided.", "Error!", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }
        }

        private bool IsValidConnection()
        {
            return Model.TestConnection();
        }
    }
}
