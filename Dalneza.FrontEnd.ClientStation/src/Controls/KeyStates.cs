/*
 * Byte flags of a key's state; the value 3 means down and selected.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
  [Flags]
  public enum KeyStates : byte
  {
    None = 0, 
    KeyDown = 1, 
    KeySelected = 2, 
  }
}
