/*
 * Confirmation step that compares the database's current version with the update version and shows
 * a matching message before anything runs. When no update is needed, the button stays Next and
 * moving on leads to the interrupted-completion page. Otherwise the button becomes Confirm and
 * moving on starts the install step. Back always returns to the connection step.
 */
using System.Windows.Controls;
using WinRecs.Updater.Model;
using LORLANIX.Utils.Logging;

namespace WinRecsUpdater.ViewModels
{
    public class ConfirmInstallStep : WizardStep
    {
        private ConfirmInstallView view;
        private TextBlock confirmationTextBox;

        public ConfirmInstallStep(ConfirmInstallView view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
        {
            this.view = view;
            this.confirmationTextBox = this.view.ConfirmationTextBox;
            string updateText;
            // The version checks here only pick the text and the button state; GetNextStep asks
            // the model again to pick the route.
            if (model.IsAlreadyUpToDate())
            {
                    NextButtonState = NextButtonState.Next;
                    updateText = $"The WinRecs database is currently at version {Model.StartingDatabaseVersion.ToString(3)} and is already up to date. \r\n\r\nThe WinRecs database update will not be run.\r\n\r\nClick \"Next\" to exit the installation. \r\nIf you want to review or change any of your installation settings, click \"Back\".\r\nClick \"Cancel\" to exit the wizard.\r\n";
            }
            else if (model.IsNewerVersionInstalled())
            { 
                NextButtonState = NextButtonState.Next;
                updateText = $"The WinRecs database is currently at version {Model.StartingDatabaseVersion.ToString(3)} and is newer than the database update version {Model.UpdateVersion.ToString(3)}.\r\n\r\nThe WinRecs database update will not be run.\r\n\r\nClick \"Next\" to exit the installation. \r\nIf you want to review or change any of your installation settings, click \"Back\".\r\nClick \"Cancel\" to exit the wizard.\r\n";
            }
            else
            {
                // Only a real upgrade gets the Confirm state, which is the case whose text tells
                // the user to click Update.
                NextButtonState = NextButtonState.Confirm;
                updateText = $"This update will upgrade the WinRecs database \"{Model.DatabaseName}\" to version {Model.UpdateVersion.ToString(3)}.\r\n\r\nThe WinRecs database is currently at version {Model.StartingDatabaseVersion.ToString(3)}.\r\n\r\nIMPORTANT: Please ensure you have a current back up of the database before proceeding.\r\n\r\nClick \"Update\" to begin the installation. \r\nIf you want to review or change any of your installation settings, click \"Back\".\r\nClick \"Cancel\" to exit the wizard.\r\n";
            }
            // The assignment sets the displayed text and passes the same text to the log.
            Log.Message(confirmationTextBox.Text = updateText);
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
            return factory.DatabaseConnectionStep();
        }

        protected override IWizardStep GetNextStep()
        {
            // Same two checks as the constructor: either one ends the wizard without updating, and
            // otherwise the install step follows.
            return Model.IsAlreadyUpToDate() || Model.IsNewerVersionInstalled() ? factory.CompletedInterruptedStep() : factory.InstallUpdateStep();
        }
    }
}
