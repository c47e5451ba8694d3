/*
 * Final report step. When loaded, it asks the model for the finishing database version, then
 * rebuilds the view's document as one paragraph. The paragraph reports success or failure, the
 * update version, the starting and finishing database versions, a link to the log file and support
 * contact details. Success depends only on whether the model holds a failed state, which the
 * install step sets. The same text is then written to the log. Only Next is enabled, and it leads
 * to the completion step.
 */
using System;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Navigation;

using WinRecs.Updater.Model;
using LORLANIX.Utils.Logging;

namespace WinRecsUpdater.ViewModels
{
  public class SummaryStep : WizardStep
  {
    private SummaryView view;

    public SummaryStep(SummaryView view, WizardModel model, WizardStepFactory factory) : base(view, model, factory)
    {
      this.view = view;
    }

    protected override void LoadModel()
    {
      Model.DetermineFinishingDatabaseVersion();
      var updateVersion = Model.UpdateVersion;
      var startingVersion = Model.StartingDatabaseVersion;
      var finishingVersion = Model.FinishingDatabaseVersion;
      // The log path is made into a file URI so the hyperlink can open it; new Uri throws if the
      // resulting string is not a valid URI.
      var logFileName = $@"file://{Log.FileName}";
      Hyperlink logFileHyperlink = new Hyperlink();
      logFileHyperlink.IsEnabled = true;
      logFileHyperlink.Inlines.Add(logFileName);
      logFileHyperlink.NavigateUri = new Uri(logFileName);
      // A hyperlink outside a navigation host does nothing by itself, so each handler hands the
      // URI to the shell, which opens the log file or the mail client.
      logFileHyperlink.RequestNavigate += delegate (object sender, RequestNavigateEventArgs args) { System.Diagnostics.Process.Start(args.Uri.ToString()); };
      Hyperlink emailHyperlink = new Hyperlink();
      emailHyperlink.IsEnabled = true;
      emailHyperlink.Inlines.Add("support@helpdesk.example");
      emailHyperlink.NavigateUri = new Uri("mailto:support@helpdesk.example");
      emailHyperlink.RequestNavigate += delegate (object sender, RequestNavigateEventArgs args) { System.Diagnostics.Process.Start(args.Uri.ToString()); };

      var isSuccessful = Model.FailedState == null;
      FlowDocument doc = view.SummaryTextBox.Document;
      // The document is cleared first, so reloading the step shows one report instead of adding a
      // second one.
      doc.Blocks.Clear();
      Paragraph paragraph = new Paragraph();
      if (isSuccessful)
      {
        paragraph.Inlines.Add(new Run($"Success.\r\n\r\nThe WinRecs {updateVersion} database update was successful.\r\n\r\nDatabase upgraded to {finishingVersion} from {startingVersion}.\r\n\r\nFor detailed information, see the log file located here: "));
        paragraph.Inlines.Add(logFileHyperlink);
        paragraph.Inlines.Add(new Run($"\r\nFor any questions or help, please contact LORLANIX Healthcare Software support at:\r\n    Email: "));
        paragraph.Inlines.Add(emailHyperlink);
        paragraph.Inlines.Add(new Run($"\r\n    Phone: 555-555-0100\r\n    Toll-Free: 1-800-555-0199\r\n"));
      }
      else
      {
        paragraph.Inlines.Add(new Run($"ERROR!\r\n\r\nThe WinRecs {updateVersion} database update failed to complete successfully.\r\n\r\nDatabase upgraded to {finishingVersion} from {startingVersion}.\r\n\r\nPlease contact and send the log file to LORLANIX Healthcare Software support at:\r\n    Email: "));
        paragraph.Inlines.Add(emailHyperlink);
        paragraph.Inlines.Add(new Run($"\r\n    Phone: 555-555-0100\r\n    Toll-Free: 1-800-555-0199\r\n\r\nThe log file located here: "));
        paragraph.Inlines.Add(logFileHyperlink);
      }

      doc.Blocks.Add(paragraph);

      //create a TextRange from the document's content start to end
      TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);

      //assign the range text to the string
      var text = range.Text;
      // The logged text is the rendered document, link labels included, so the log records exactly
      // what the user saw, at error level when the update failed.
      if (isSuccessful)
        Log.Message(text);
      else
        Log.Error(text);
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
      return true;
    }

    protected override IWizardStep GetBackStep()
    {
      return this;
    }

    protected override IWizardStep GetNextStep()
    {
      return factory.CompleteStep();
    }
  }
}
