/*
 * First wizard step. The constructor fills the shared image view's title and description from the
 * model's full version and the update version formatted with ToString(3). Back is disabled, and
 * Next leads to the license step.
 */
using System;
using WinRecsUpdater.Views;
using WinRecs.Updater.Model;
using static System.Environment;

namespace WinRecsUpdater.ViewModels
{
  public class WelcomeStep : WizardStep
  {
    public WelcomeStep(FullImageControl view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
    {
      view.StepTitle = $"Welcome to the WinRecs {model.FullVersion} Database Update Wizard";
      view.StepDescription = $"The Database Update Wizard will update the LORLANIX WinRecs {model.FullVersion} database on your server to version {model.UpdateVersion.ToString(3) }. " + NewLine + NewLine +
        $"Click \"Next\" to continue or \"Cancel\" to exit the Database Update Wizard.";
    }

    protected override IWizardStep GetNextStep()
    {
      return factory.LicenseAgreementStep();
    }

    protected override IWizardStep GetBackStep()
    {
      // This is never asked, because CanMoveBack is false and Move stops before it requests a
      // step.
      return this;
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
      return true;
    }
  }
}
