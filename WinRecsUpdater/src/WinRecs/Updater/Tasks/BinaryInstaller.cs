/*
 * Uploads four binaries in a fixed order as a task job: the client, the auto batch interface, the
 * HL7 listener and the HL7 queue. Run stores the notifier it is given, so that UploadBinary can
 * report a start message and a finish progress for each binary. Each upload is passed the version
 * returned by the update version query, which is asked again for every binary. A failure is
 * logged, reported to the notifier and rethrown, so no binary after the failing one is uploaded.
 */
using System;
using WinRecs.Updater.Model;
using System.Data.SqlClient;
using LORLANIX.Utils.Logging;

namespace WinRecs.Updater.Tasks
{
  public class BinaryInstaller: ITaskJob
  {
    private readonly IVersionQuery installedVersionQuery;
    private readonly IVersionQuery updateVersionQuery;
    private readonly BinaryUpdater winRecsClientUpdater;
    private readonly BinaryUpdater autoBatchUpdater;
    private readonly BinaryUpdater hl7ListenerUpdater;
    private readonly BinaryUpdater hl7QueueUpdater;
    private ITaskProgressNotifier notifier;

    public BinaryInstaller(
                  IVersionQuery installedVersionQuery,
                  IVersionQuery updateVersionQuery,
                  BinaryUpdater winRecsClientUpdater,
                  BinaryUpdater autoBatchUpdater,
                  BinaryUpdater hl7ListenerUpdater,
                  BinaryUpdater hl7QueueUpdater)
    {
      this.installedVersionQuery = installedVersionQuery;
      this.updateVersionQuery = updateVersionQuery;
      this.winRecsClientUpdater = winRecsClientUpdater;
      this.autoBatchUpdater = autoBatchUpdater;
      this.hl7ListenerUpdater = hl7ListenerUpdater;
      this.hl7QueueUpdater = hl7QueueUpdater;
    }

    public void Run(ITaskProgressNotifier notifier)
    {
      // This must be set before InstallUpdate runs, because UploadBinary reads the field rather
      // than taking the notifier as an argument.
      this.notifier = notifier;

      try
      {
        this.InstallUpdate();
      }
      catch (Exception x)
      {
        Log.Exception(x);
        notifier.NotifyFailed(x,"Failed to upload binaries");
        // Rethrowing lets the caller see the failure as well, after the notifier has been told
        // about it.
        throw;
      }
    }

    private void InstallUpdate()
    {
      UploadBinary(winRecsClientUpdater,"Uploading WinRecs Client update.");
      UploadBinary(autoBatchUpdater, "Uploading Auto Batch Interface update.");
      UploadBinary(hl7ListenerUpdater, "Uploading HL7 Listener update.");
      UploadBinary(hl7QueueUpdater, "Uploading HL7 Queue update.");
    }

    private void UploadBinary(BinaryUpdater updater, string message)
    {
      notifier.NotifyMessage($"STARTING: {message}");

      updater.UploadBinary(updateVersionQuery.GetVersion());

      notifier.NotifyProgress($"FINISHED: {message}");
    }
  }
}
