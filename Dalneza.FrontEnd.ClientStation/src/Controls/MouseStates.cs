/*
 * Byte flags of mouse state; MouseOver | MouseDown is 6.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
  [Flags]
  public enum MouseStates : byte
  {
    None = 0, 
    MousePressed = 1, 
    MouseOver = 2, 
    MouseDown = 4, 
  }
}
