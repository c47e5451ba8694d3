/*
 * Carries the direction of a wizard move, announced before any checks or saving take place.
 */
using System;

namespace WinRecsUpdater.ViewModels
{
  public class MovingEventArgs : EventArgs
  {
    public MovingEventArgs(MoveDirection direction)
    {
      this.Direction = direction;
    }

    public MoveDirection Direction { get; }
  }
}
