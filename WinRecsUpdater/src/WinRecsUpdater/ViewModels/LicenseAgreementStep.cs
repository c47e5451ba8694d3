/*
 * Wizard step that binds the license radio button to the model. On loading it checks the button
 * from the saved flag, and on saving it stores whether the button is checked. Next is allowed only
 * while it is checked and leads to the database connection step; Back returns to the welcome step.
 */
using System.Windows;
using WinRecs.Updater.Model;

namespace WinRecsUpdater.ViewModels
{
  public class LicenseAgreementStep : WizardStep
  {
    private LicenseAgreementView view;

    public LicenseAgreementStep(LicenseAgreementView view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
    {
      this.view = view;
    }

    protected override void LoadModel()
    {
      this.view.AcceptRadioButton.IsChecked = Model.IsLicenseAgreementAccepted;
    }

    protected override void SaveModel(out bool cancel)
    {
      cancel = false;
      // IsChecked is a nullable bool, so comparing it with true treats an indeterminate null as
      // not accepted.
      Model.IsLicenseAgreementAccepted = this.view.AcceptRadioButton.IsChecked == true;
    }

    public override bool CanMoveBack()
    {
      return true;
    }

    public override bool CanMoveNext()
    {
      return this.view.AcceptRadioButton.IsChecked == true;
    }

    public override bool CanCancel()
    {
      return true;
    }

    protected override IWizardStep GetNextStep()
    {
      return factory.DatabaseConnectionStep();
    }

    protected override IWizardStep GetBackStep()
    {
      return factory.WelcomeStep();
    }
  }
}
