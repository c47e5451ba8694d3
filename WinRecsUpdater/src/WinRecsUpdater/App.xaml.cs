using System;
using System.Runtime.InteropServices;
using System.Windows;
using WinRecs.Updater.Model;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// CommandManager holds its handlers weakly, so the silent run keeps its own here.
        /// </summary>
        private EventHandler silentStepChanged;

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int processId);

        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        /// <summary>
        /// No arguments: the wizard. "/preview": the simulated update. "/test file": a test
        /// scenario. "/quiet settings.xml [/Key value ...]": the settings file, overridden by the
        /// pairs.
        /// </summary>
        private static WizardModel CreateModel(string[] args)
        {
            switch (args.Length > 0 ? args[0].ToLowerInvariant() : null)
            {
                case "/preview":
                    return new PreviewWizardModel();
                case "/test":
                    return new TestWizardModel(args[1]);
                case "/quiet":
                    return new QuietWizardModel(args[1], args);
                default:
                    return new WizardModel();
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var model = CreateModel(e.Args);
            var step = new WizardStepFactory(model).GetFirstStep();
            if (!step.GetView().IsUserControl)
            {
                this.RunSilent(model, step);
                return;
            }

            step.Load();
            new MainWindow(model, step).Show();
        }

        /// <summary>
        /// No window: the step's view prints to the console, and the program ends with exit code 1
        /// after a failure, else 0, once the step can move next.
        /// </summary>
        private void RunSilent(WizardModel model, IWizardStep step)
        {
            if (!AttachConsole(-1))
                AllocConsole();
            this.silentStepChanged = (s, a) =>
            {
                if (step.CanMoveNext())
                    this.Shutdown(model.FailedState == null ? 0 : 1);
            };
            step.MoveNextCommand.CanExecuteChanged += this.silentStepChanged;
            step.Load();
        }
    }
}
