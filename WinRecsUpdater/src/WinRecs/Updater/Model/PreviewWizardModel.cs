/*
 * Puts the wizard into preview mode: IsPreviewMode is true, the base caption gets a PREVIEW MODE
 * suffix, and database updates go through a ReviewModeUpdater.
 */
using System.Data.SqlClient;
using WinRecs.Updater.Content;

namespace WinRecs.Updater.Model
{
    public class PreviewWizardModel : WizardModel
    {
        public PreviewWizardModel() : base()
        {
        }

        public override bool IsPreviewMode
        {
            get { return true; }
        }

        public override string WizardCaption
        {
            get { return base.WizardCaption + " - PREVIEW MODE"; }
        }

        public override IDatabaseUpdater GetDatabaseUpdater()
        {
            return new ReviewModeUpdater();
        }
    }
}
