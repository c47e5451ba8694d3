/*
 * Adapts a delegate to the reader-task receiver interface. Method wraps the given action in a
 * private subclass whose PerformAction invokes it with the task, so callers can pass a lambda
 * where a receiver object is expected.
 */
using System;

namespace WinRecs.Updater.Tasks
{
  public abstract class ReaderDbTaskActionReceiver: IReaderDbTaskActionReceiver
  {
    public abstract void PerformAction(IReaderDbTaskJob task);

    public static IReaderDbTaskActionReceiver Method(Action<IReaderDbTaskJob> method)
    {
      return new MethodReaderDbTaskActionReceiver(method);
    }

    #region Method

    private class MethodReaderDbTaskActionReceiver: ReaderDbTaskActionReceiver
    {
      private readonly Action<IReaderDbTaskJob> method;

      public MethodReaderDbTaskActionReceiver(Action<IReaderDbTaskJob> method)
      {
        this.method = method;
      }

      public override void PerformAction(IReaderDbTaskJob task)
      {
        this.method(task);
      }
    }

    #endregion
  }
}
