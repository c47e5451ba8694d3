/*
 * Clears the login-tracking and lock tables by running four delete statements through the
 * connector, in list order. Each statement is guarded so a missing table is skipped. A failure is
 * logged and reported to the notifier but not rethrown, so the statements after the failing one
 * are skipped and Run returns normally.
 */
using System;
using System.Collections.Generic;
using LORLANIX.Utils.Logging;
using WinRecs.Updater.Tasks;

namespace WinRecs.Updater.Model
{
    public class HouseKeepingUpdater : DatabaseConnector, ITaskJob
    {

        public HouseKeepingUpdater(IDbConnector connector)
            : base(connector)
        {
        }

        public void Run(ITaskProgressNotifier notifier)
        {
            try
            {
                this.Tasks.ForEach(this.ExecuteNonQuery);
            }
            catch (Exception x)
            {
                Log.Exception(x);
                notifier.NotifyFailed(x);
            }
        }

        private List<string> Tasks
        {
            get
            {
                // The list is rebuilt on every read. Each statement checks object_id first, so it
                // runs without error on a database where that table does not exist.
                return new List<string>()
                           {
                               "if object_id(N'[dbo].[TRAC_CurrentLogIn]') is not null\r\n    delete [dbo].[TRAC_CurrentLogIn]",

                               "if object_id(N'[dbo].[LOCK_Record]') is not null\r\n    delete [dbo].[LOCK_Record]",

                               "if object_id(N'[dbo].[LOCK_Batch]') is not null\r\n    delete [dbo].[LOCK_Batch]",

                               "if object_id(N'[dbo].[LOCK_EditUDE]') is not null\r\n    delete [dbo].[LOCK_EditUDE]"
                           };
            }
        }
    }
}
