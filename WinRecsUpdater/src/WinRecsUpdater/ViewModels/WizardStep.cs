/*
 * Base class for wizard steps, plus the factory that builds them. Each step wraps a view and the
 * shared model. Move raises Moving, stops if the step's check fails, lets SaveModel cancel, loads
 * the target step and then raises Moved, or raises Closed when there is no target. Cancel asks the
 * Cancelled subscribers and, unless one of them sets Cancel, moves to the interrupted completion
 * step. The factory builds a fresh view and step on every call, all sharing one model.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WinRecs.Updater.Model;

namespace WinRecsUpdater.ViewModels
{
  public abstract class WizardStep : IWizardStep, INotifyPropertyChanged
  {
    private IWizardView view;
    protected WizardStepFactory factory;

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler<EventArgs> Loaded;
    public event EventHandler<CancelEventArgs> Cancelled;
    public event EventHandler<MovingEventArgs> Moving;
    public event EventHandler<MovedEventArgs> Moved;
    public event EventHandler<EventArgs> Closed;

    public WizardStep(IWizardView view, WizardModel model, WizardStepFactory factory)
    {
      this.view = view;
      this.factory = factory;
      this.IsLastStep = false;

      this.Model = model;
    }

    public bool IsLastStep { get; protected set; }

    public IWizardView GetView()
    {
      return this.view;
    }

    public WizardModel Model { get; }
    public NextButtonState NextButtonState { get; protected set; }

    private ICommand cancelCommand;
    private ICommand moveNextCommand;
    private ICommand moveBackCommand;

    public abstract bool CanMoveNext();
    public abstract bool CanMoveBack();
    public abstract bool CanCancel();

    public void Load()
    {
      this.LoadModel();
      Loaded?.Invoke(this, EventArgs.Empty);
    }

    public void MoveNext()
    {
      this.Move(this.CanMoveNext, this.GetNextStep, MoveDirection.Next);
    }

    public void MoveBack()
    {
      this.Move(this.CanMoveBack, this.GetBackStep, MoveDirection.Back);
    }

    private void Move(Func<bool> canMove, Func<IWizardStep> getStep, MoveDirection direction)
    {
      // Moving is raised even when the move is then refused, and before SaveModel, which
      // DatabaseSelectionStep relies on to learn the direction.
      this.OnMoving(direction);

      if (!canMove())
        return;

      this.SaveModel(out var cancel);
      if (cancel)
        return;

      // The target step is loaded before Moved is raised, so its LoadModel has already filled its
      // view by the time listeners show it.
      var nextStep = getStep();
      // A null target skips loading, and OnMoved then raises Closed instead of Moved.
      if (nextStep != null)
        nextStep.Load();

      this.OnMoved(direction, nextStep);
    }

    public void Cancel()
    {
      if (!this.CanCancel())
        return;

      // A subscriber may set Cancel to true, for example after asking the user, which keeps the
      // wizard on this step.
      var eventArguments = new CancelEventArgs();
      this.OnCancelled(eventArguments);

      if (eventArguments.Cancel)
        return;

      this.OnMoved(MoveDirection.None, this.factory.CompletedInterruptedStep());
    }

    /// <summary>
    /// Each command is created on first access and reused after that. It pairs the step's check
    /// with its action, and the action checks again before doing anything.
    /// </summary>
    public ICommand CancelCommand => this.cancelCommand ?? (this.cancelCommand = new ActionCommand(this.CanCancel, this.Cancel));
    public ICommand MoveNextCommand => this.moveNextCommand ?? (this.moveNextCommand = new ActionCommand(this.CanMoveNext, this.MoveNext));
    public ICommand MoveBackCommand => this.moveBackCommand ?? (this.moveBackCommand = new ActionCommand(this.CanMoveBack, this.MoveBack));

    protected virtual void LoadModel()
    { }
    /// <summary>
    /// By default, saving never cancels. Overrides set cancel to true to keep the user on the
    /// current step.
    /// </summary>
    protected virtual void SaveModel(out bool cancel)
    {
      cancel = false;
    }

    protected abstract IWizardStep GetBackStep();
    protected abstract IWizardStep GetNextStep();

    private void OnCancelled(CancelEventArgs e)
    {
      Cancelled?.Invoke(this, e);
    }

    private void OnMoving(MoveDirection direction)
    {
      Moving?.Invoke(this, new MovingEventArgs(direction));
    }

    private void OnMoved(MoveDirection direction, IWizardStep step)
    {
      if (step == null)
      {
        this.OnClosed();
        return;
      }

      this.Moved?.Invoke(this, new MovedEventArgs(direction, step));
    }

    private void OnClosed()
    {
      Closed?.Invoke(this, EventArgs.Empty);
    }
    protected void OnPropertyChanged(string propertyName)
    {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  public class WizardStepFactory
  {
    private WizardModel model;

    public WizardStepFactory(WizardModel model)
    {
      this.model = model;
    }

    public IWizardStep GetFirstStep()
    {
      return this.model.GetFirstStep(this);
    }

    /// <summary>
    /// Each call builds a new view and a new step, so going back to a step shows only what was
    /// saved to the model.
    /// </summary>
    public IWizardStep WelcomeStep()
    {
      return new WelcomeStep(new FullImageControl(), this.model, this);
    }

    public IWizardStep LicenseAgreementStep()
    {
      return new LicenseAgreementStep(new LicenseAgreementView(), this.model, this);
    }

    public IWizardStep CompleteStep()
    {
      return new CompleteStep(FullImageView(), this.model, this);
    }

    public IWizardStep CompletedInterruptedStep()
    {
      return new CompleteInterruptedStep(FullImageView(), this.model, this);
    }

    public IWizardStep DatabaseConnectionStep()
    {
      return new DatabaseConnectionStep(new DatabaseConnectionView(), this.model, this);
    }

    public IWizardStep DatabaseSelectionStep()
    {
      return new DatabaseSelectionStep(new DatabseSelectionView(), this.model, this);
    }

    public IWizardStep InstallUpdateStep()
    {
      return new InstallUpdateStep(new InstallProgressView(), this.model, this);
    }
    public IWizardStep InstallUpdateStepSilent()
    {
      return new InstallUpdateStep(new Views.SilentInstallProgressView(), this.model, this);
    }

    public IWizardStep ConfirmInstallStep()
    {
      return new ConfirmInstallStep(new ConfirmInstallView(), this.model, this);
    }

    public IWizardStep SummaryStep()
    {
      return new SummaryStep(new SummaryView(), this.model, this);
    }

    // ReSharper disable once InconsistentNaming
    private static FullImageControl FullImageView()
    {
      return new FullImageControl();
    }
  }
}
