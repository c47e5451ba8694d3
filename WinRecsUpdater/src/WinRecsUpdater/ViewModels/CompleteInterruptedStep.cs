/*
 * Completion page shown when no update ran. It keeps CompleteStep's finish-only navigation and
 * replaces the title and description with a reason.
 */
using System;
using WinRecs.Updater.Model;
using LORLANIX.Utils.Logging;

namespace WinRecsUpdater.ViewModels
{
    public class CompleteInterruptedStep : CompleteStep
    {
        public CompleteInterruptedStep(FullImageControl view, WizardModel model, WizardStepFactory factory)
            : base(view, model, factory)
        {
            view.StepTitle = "The WinRecs Database Updater Wizard was interrupted";
            // The reason is chosen in this order: already up to date, then a newer version
            // installed, and otherwise a generic interruption.
            var reason =
                model.IsAlreadyUpToDate() ? "The WinRecs database was already up to date. Your database has not been modified. To install this update on a different database, please run the update again."
                : model.IsNewerVersionInstalled() ? "The WinRecs database is a newer version than this update. Your database has not been modified. To install this update on a different database, please run the update again."
                : "WinRecs Database Updater was interrupted. Your database has not been modified. To install this update at a later time, please run the update again.";
            // The assignment both sets the page text and passes the same text to the warning log
            // entry.
            Log.Warning(view.StepDescription = reason + Environment.NewLine + Environment.NewLine + "Click the \"Finish\" button to exit the Update Wizard.");
        }
    }
}
