/*
 * Console progress reporter for unattended runs. It has no UserControl, so IsUserControl stays
 * false and AsUserControl returns null.
 */
using System;
using System.Windows.Controls;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater.Views
{
    public class SilentInstallProgressView: IInstallProgressWizardView
    {
        private static readonly object syncRoot = new object();
        public bool IsUserControl { get; }
        public UserControl AsUserControl()
        {
            return null;
        }

        public void NotifyProgress(int progressPercent, string progressMessage, bool isError = false)
        {
            lock (syncRoot)
            {
                if (isError)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                }
                // Rewrites the current line: back to column 0, blank it, back again, then print
                // e.g. 5 as "05% - message". The static lock keeps concurrent calls from
                // interleaving.
                Console.SetCursorPosition(0, Console.CursorTop);
                Console.Write(new string(' ', Console.BufferWidth - 1));
                Console.SetCursorPosition(0, Console.CursorTop);
                Console.Write($"{progressPercent:00}% - {progressMessage}");
                if(isError)
                {
                    Console.ResetColor();
                }
            }
        }
    }
}
