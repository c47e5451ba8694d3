/*
 * Wizard step where the user picks or types the target database. The combo box shows a single
 * placeholder item until LoadModel replaces it with the databases the model returns, selecting the
 * entry that matches the saved name or else putting that name in the text. Validation happens only
 * when moving forward. An existing database must be a WinRecs database. A missing one is created
 * only if the user agrees. The starting database version is then determined.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WinRecs.Updater.Model;

namespace WinRecsUpdater.ViewModels
{
  public class DatabaseSelectionStep : WizardStep
  {
    private readonly DatabseSelectionView view;
    private const String INITIALIZING = "Loading...";
    /// <summary>
    /// The Moving handler sets this, and the base class raises Moving before SaveModel, so
    /// SaveModel knows the direction of the current move.
    /// </summary>
    private bool movingNext;

    public DatabaseSelectionStep(DatabseSelectionView view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
    {
      this.view = view;
      this.Moving += DatabaseSelectionStep_Moving;

      InitializeServerNames();
     }

    private void DatabaseSelectionStep_Moving(object sender, MovingEventArgs e)
    {
      this.movingNext = e.Direction == MoveDirection.Next;
    }

    protected override void LoadModel()
    {
      // The comparison ignores case, so a saved name of "winrecs" selects an entry named
      // "WinRecs". SingleOrDefault throws if two entries match without regard to case.
      var selectedDatabase = this.FillDatabaseNames().SingleOrDefault(d => String.Compare(d.Name, this.Model.DatabaseName, true) == 0);
      if (Object.Equals(null,selectedDatabase))
        this.view.DatabaseName.Text = this.Model.DatabaseName;
      else
        this.view.DatabaseName.SelectedItem = selectedDatabase;
    }

    protected override void SaveModel(out bool cancel)
    {
      // Cancel starts as true, so the early return after the invalid-database message keeps the
      // user on this step.
      cancel = true;
      // Through SelectedValuePath, SelectedValue is the chosen entry's Name. When nothing is
      // selected, the typed text is used instead.
      this.Model.DatabaseName = this.view.DatabaseName.SelectedValue?.ToString() ?? this.view.DatabaseName.Text;

      if (this.movingNext)
      {
        if (this.Model.SelectedDatabaseExists())
        {
          if (!this.Model.SelectedDatabaseIsWinRecs())
          {
            var window = Window.GetWindow(this.view);
            MessageBox.Show(window, "This database is not a valid WinRecs3 database. Please select a valid WinRecs 3 database.",
              "Invalid WinRec3 Database", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return;
          }
          this.Model.SetCreateNewDatabaseMode(false);
        }
        else
        {
          var window = Window.GetWindow(this.view);
          var messageBoxResult = MessageBox.Show(window, "This database does not exist. Do you want to create it?",
                                    "New Database?", MessageBoxButton.YesNo, MessageBoxImage.Question);
          cancel = messageBoxResult != MessageBoxResult.Yes;

          if (cancel)
            return;
          else
            this.Model.SetCreateNewDatabaseMode(true);
        }

        cancel = false;
        this.Model.DetermineStartingDatabaseVersion();
      }
      else
        cancel = false;

    }

    private void InitializeServerNames()
    {
      this.view.DatabaseName.Items.Clear();
      this.view.DatabaseName.Items.Add(INITIALIZING);
    }

    private IEnumerable<DatabaseName> FillDatabaseNames()
    {
      var databaseNames = this.GetWinRecs3Databases();
      var settingsDatabaseField = this.view.DatabaseName;
      // Items must be emptied before ItemsSource is set, because WPF refuses an ItemsSource while
      // Items still holds the placeholder.
      settingsDatabaseField.Items.Clear();
      settingsDatabaseField.ItemsSource = databaseNames;
      settingsDatabaseField.DisplayMemberPath = "DisplayName";
      settingsDatabaseField.SelectedValuePath = "Name";
      return databaseNames;
    }

    private IEnumerable<DatabaseName> GetWinRecs3Databases()
    {
      return this.Model.GetWinRecs3Databases();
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
      return IsValidSelection();
    }

    private bool IsValidSelection()
    {
      return true;
    }

    protected override IWizardStep GetBackStep()
    {
      return this.factory.DatabaseConnectionStep();
    }

    protected override IWizardStep GetNextStep()
    {
      return this.factory.ConfirmInstallStep();
    }
  }
}
