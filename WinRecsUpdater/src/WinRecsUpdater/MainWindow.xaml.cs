/*
 * Shows one wizard step at a time. The constructor shows the first step. Each step's Moved event
 * brings in the step it carries, and its Closed event closes the window. ShowStep makes the step
 * the DataContext, puts its view in the content area and labels the Next button.
 */
using System;
using System.Windows;
using WinRecs.Updater.Model;
using WinRecsUpdater.ViewModels;

namespace WinRecsUpdater
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The step on screen, whose events this window is subscribed to.
        /// </summary>
        private IWizardStep step;

        public MainWindow(WizardModel model, IWizardStep firstStep)
        {
            InitializeComponent();
            Title = model.WizardCaption;
            ShowStep(firstStep);
        }

        /// <summary>
        /// The buttons bind to the step's commands; only the shown step's events are followed.
        /// </summary>
        private void ShowStep(IWizardStep step)
        {
            // This is null only on the first call, from the constructor.
            if (this.step != null)
            {
                // Unhooking matters here: otherwise an earlier step that raised Moved later would
                // replace the step on screen.
                this.step.Moved -= Step_Moved;
                this.step.Closed -= Step_Closed;
            }

            this.step = step;
            step.Moved += Step_Moved;
            step.Closed += Step_Closed;
            DataContext = step;
            StepContent.Content = step.GetView().AsUserControl();
            // Confirm gives "Update", Finish gives "Finish", and any other state gives "Next".
            NextButton.Content = step.NextButtonState == NextButtonState.Confirm ? "Update"
                : step.NextButtonState == NextButtonState.Finish ? "Finish"
                : "Next";
        }

        private void Step_Moved(object sender, MovedEventArgs e)
        {
            ShowStep(e.Step);
        }

        private void Step_Closed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
