/*
 * Carries the direction of a finished wizard move and the step it moved to, which has already been
 * loaded.
 */
using System;

namespace WinRecsUpdater.ViewModels
{
  public class MovedEventArgs : EventArgs
  {
    public MovedEventArgs(MoveDirection direction, IWizardStep step)
    {
      this.Direction = direction;
      this.Step = step;
    }
    public MoveDirection Direction { get; }
    public IWizardStep Step { get; }

  }
}
