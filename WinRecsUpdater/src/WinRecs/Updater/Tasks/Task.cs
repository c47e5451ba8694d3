/*
 * Wraps a named job and a progress notifier, and re-raises the notifier's progress events as its
 * own ProgressChanged with the task as the sender. Run reports that it has started and runs the
 * job with the notifier. It reports finished only when the notifier shows no error. An exception
 * from the job is caught and reported as a failure instead of propagating.
 */
using System;

namespace WinRecs.Updater.Tasks
{
  /// <summary>
  /// Represents a invokeable that needs to be executed in a Wizard.
  /// </summary>
  public class Task: ITask
  {
    public event EventHandler<TaskProgressChangedEventArgs> ProgressChanged;
   
    private ITaskProgressNotifier _progressNotifier;

    public Task(string name, ITaskJob taskJob) : 
        this(name,taskJob,TaskProgressNotifier.Default)
    {
    }

    public Task(string name, ITaskJob job, ITaskProgressNotifier notifier)
    {
      Name = name;
      ProgressNotifier = notifier;
      Job = job;
    }

    public string Name { get; }

    public ITaskProgressNotifier ProgressNotifier
    {
      get { return this._progressNotifier; }
      set
      {
        // The old notifier is unhooked before the new one is stored, so a replaced notifier stops
        // forwarding events to this task.
        if (this._progressNotifier != null)
          this._progressNotifier.ProgressChanged -= this.Notifier_ProgressChanged;

        this._progressNotifier = value;

        if (this._progressNotifier != null)
          this._progressNotifier.ProgressChanged += this.Notifier_ProgressChanged;
      }
    }

    public ITaskJob Job { get; set; }
    
    
    public void Run()
    {
      try
      {
        this.ProgressNotifier.NotifyStarted(this);
        this.Job.Run(this.ProgressNotifier);

        // Jobs such as DbTaskJob report failure through the notifier without throwing, so the
        // error flag is checked here rather than relying on an exception.
        if (!this.ProgressNotifier.IsError)
          this.ProgressNotifier.NotifyFinished(this);
      }
      catch (Exception x)
      {
        this.ProgressNotifier.NotifyFailed(x, this);
      }
    }

    public override string ToString()
    {
      return Name;
    }

    private void Notifier_ProgressChanged(object sender, TaskProgressChangedEventArgs e)
    {
      this.ProgressChanged?.Invoke(this, e);
    }
  }
}
