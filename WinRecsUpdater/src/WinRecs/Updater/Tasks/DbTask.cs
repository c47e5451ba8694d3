/*
 * Runs one SQL command text as a task job on a freshly opened connection. DbTaskJob.Run creates
 * the connection and the command, assigns the text and hands the command to the subclass's
 * RunDbTask. The connection and command are disposed when RunDbTask returns. NonQueryDbTask
 * executes without a result, ScalarDbTask stores the first value before calling its receiver, and
 * ReaderDbTask gives its receiver an open reader.
 */
using System;
using System.Data;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Tasks
{
  public abstract class DbTaskJob: ITaskJob
  {
    private readonly IDbConnector connector;
    private readonly string commandText;
    
    protected abstract void RunDbTask(IDbCommand command);
    
    public DbTaskJob(IDbConnector connector,string commandText)
    {
      this.connector = connector;
      this.commandText = commandText;
    }

    public void Run(ITaskProgressNotifier notifier)
    {
      try
      {
        using(var connection = this.connector.CreateConnection())
        using(var command = connection.CreateCommand())
        {
          command.CommandText = this.commandText;
          RunDbTask(command);
        }
      }
      catch (Exception x)
      {
        // The exception is swallowed here, so callers learn of the failure only through the
        // notifier's error state.
        notifier.NotifyFailed(x);
        Log.Exception(x);
      }
    }
  }
  
  public class NonQueryDbTask: DbTaskJob, IDbTaskJob
  {
      public NonQueryDbTask(string name, IDbConnector connector, string commandText) : 
          base(connector, commandText)
      {
      }
      
      protected override void RunDbTask(IDbCommand command)
      {
        command.ExecuteNonQuery();
      }
  }
  
  public class ScalarDbTask: DbTaskJob, IScalarDbTaskJob
  {
    private readonly IScalarDbTaskActionReceiver receiver;
      
    public ScalarDbTask(
                  string name, 
                  IDbConnector connector, 
                  string commandText,
                  IScalarDbTaskActionReceiver receiver) : 
      base(connector, commandText)
    {
      this.receiver = receiver;
    }

    public object Scalar { get; protected set; }
    
    protected override void RunDbTask(IDbCommand command)
    {
      // Receivers read the result from Scalar, so it must be assigned before PerformAction is
      // called.
      this.Scalar = command.ExecuteScalar();
      this.receiver.PerformAction(this);
    }
  }
  
  public class ReaderDbTask: DbTaskJob, IReaderDbTaskJob
  {
    private readonly IReaderDbTaskActionReceiver receiver;

    public ReaderDbTask(
                  IDbConnector connector,
                  string commandText,
                  IReaderDbTaskActionReceiver receiver) : 
      base(connector, commandText)
    {
      this.receiver = receiver;
    }

    public IDataReader Reader { get; private set; }

    protected override void RunDbTask(IDbCommand command)
    {
      // The reader is disposed as soon as the receiver returns, so all reading must happen inside
      // PerformAction. Afterwards Reader still refers to the disposed instance.
      using(this.Reader = command.ExecuteReader())
      {
        this.receiver.PerformAction(this);
      }
    }
  }
}
