/*
 * Final wizard step on the full-image page: it marks itself as last, turns Next into Finish,
 * blocks Back and Cancel, and returns no next step.
 */
using WinRecs.Updater.Model;

namespace WinRecsUpdater.ViewModels
{
    public class CompleteStep : WizardStep
    {
        public CompleteStep(FullImageControl view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
        {
            view.StepTitle = "Completed the WinRecs Database Updater Wizard";
            view.StepDescription = "Click the \"Finish\" button to exit the Update Wizard.";
            IsLastStep = true;
            NextButtonState = NextButtonState.Finish;
        }

        /// <summary>
        /// Returning itself keeps the wizard on this page if a back move is ever requested.
        /// </summary>
        protected override IWizardStep GetBackStep()
        {
            return this;
        }

        protected override IWizardStep GetNextStep()
        {
            return null;
        }

        public override bool CanMoveBack()
        {
            return false;
        }

        public override bool CanMoveNext()
        {
            return true;
        }

        public override bool CanCancel()
        {
            return false;
        }
    }
}
