/*
 * Adapts a delegate to the scalar-task receiver interface. Method wraps the given action in a
 * private subclass whose PerformAction invokes it with the task, so callers can pass a lambda
 * where a receiver object is expected.
 */
using System;

namespace WinRecs.Updater.Tasks
{
  public abstract class ScalarDbTaskActionReceiver: IScalarDbTaskActionReceiver
  {
    public abstract void PerformAction(IScalarDbTaskJob task);

    public static IScalarDbTaskActionReceiver Method(Action<IScalarDbTaskJob> method)
    {
      return new MethodScalarDbTaskActionReceiver(method);
    }

    #region Method

    private class MethodScalarDbTaskActionReceiver: ScalarDbTaskActionReceiver
    {
      private readonly Action<IScalarDbTaskJob> method;

      public MethodScalarDbTaskActionReceiver(Action<IScalarDbTaskJob> method)
      {
        this.method = method;
      }

      public override void PerformAction(IScalarDbTaskJob task)
      {
        this.method(task);
      }
    }
    #endregion
  }
}
