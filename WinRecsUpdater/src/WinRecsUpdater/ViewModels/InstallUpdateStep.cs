/*
 * Wizard step that runs the database update on a BackgroundWorker as soon as the step is loaded,
 * and shows the progress in the view. The worker thread runs the model's updater. Each progress
 * event from the updater is passed through ReportProgress, so ProgressChanged and
 * RunWorkerCompleted run on the thread that started the worker, where the view can be updated.
 * Back and Cancel stay disabled, and Next becomes available only after completion.
 */
using System;
using System.ComponentModel;
using System.Windows;
using WinRecs.Updater.Model;

using LORLANIX.Utils.Logging;
using System.Windows.Controls;

namespace WinRecsUpdater.ViewModels
{
  public class InstallUpdateStep : WizardStep
  {
    private IInstallProgressWizardView view;
    private bool isFinished = false;
    private BackgroundWorker backgroundWorker;

    public InstallUpdateStep(IInstallProgressWizardView view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
    {
      this.view = view;
      base.Loaded += InstallUpdateStep_Loaded;
    }

    private void InstallUpdateStep_Loaded(object sender, EventArgs e)
    {
      InstallUpdateAsync();
    }

    private void InstallUpdateAsync()
    {
      Log.Message($"{nameof(InstallUpdateStep)}.{nameof(InstallUpdateAsync)}(): Beginning installation of updates");

      backgroundWorker = new BackgroundWorker();
      backgroundWorker.WorkerReportsProgress = true;
      backgroundWorker.DoWork += DoWork;
      backgroundWorker.ProgressChanged += ProgressChanged;
      backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
      backgroundWorker.RunWorkerAsync();
    }

    private void DoWork(object sender, DoWorkEventArgs e)
    {
      System.Threading.Thread.Sleep(500);
      var updater = base.Model.GetDatabaseUpdater();
      updater.ProgressChanged += Updater_ProgressChanged;
      updater.Run();
    }

    private void Updater_ProgressChanged(object sender, UpdaterProgressChangedEventArgs args)
    {
      // The whole event args are sent as UserState, so the message and the exception reach the UI
      // thread together with the percentage.
      this.backgroundWorker.ReportProgress(args.ProgressPercentage, args);
    }

    private void ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      NotifyProgress(e.ProgressPercentage, (UpdaterProgressChangedEventArgs)e.UserState);
    }

    private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      Log.Message($"{nameof(InstallUpdateStep)}.{nameof(RunWorkerCompleted)}(): Installation process has completed.");
      // An exception thrown by the run ends the worker without a failure notice.
      if (e.Error != null)
        base.Model.SetFailedState(e.Error);
      NotifyFinished();
    }

    public override bool CanCancel()
    {
      return false;
    }

    public override bool CanMoveBack()
    {
      return false;
    }

    public override bool CanMoveNext()
    {
      return isFinished;
    }

    private void NotifyProgress(int percentFinished, UpdaterProgressChangedEventArgs ea)
    {
      int percentage = percentFinished;
      // A percentage of -1 marks a failure. The bar is then drawn full, with -1 shown as 100, and
      // the exception is stored as the model's failed state, which the summary step reads.
      bool error = ea.ProgressPercentage == -1;

      if (error)
      {
        Log.Error($"{nameof(InstallUpdateStep)}.{nameof(NotifyProgress)}(): Error occurred installing update.");
        percentage = 100;
        base.Model.SetFailedState(ea.Exception);
      }

      this.view.NotifyProgress(percentage, ea.ProgressMessage, error);
    }

    private void NotifyFinished()
    {
      // CanMoveNext returns this flag, so Next stays disabled until the worker has completed,
      // whether it succeeded or failed.
      isFinished = true;
      // Simulate raising the CanExecuteChanged event b/c an unknown bug keeps the Next button disabled otherwise.
      MoveNextCommand.CanExecute(null);
    }

    protected override IWizardStep GetBackStep()
    {
      // This step returns itself here, but the call is never made, because CanMoveBack is false
      // and Move stops before asking.
      return this;
    }

    protected override IWizardStep GetNextStep()
    {
      return this.factory.SummaryStep();
    }
  }
}
