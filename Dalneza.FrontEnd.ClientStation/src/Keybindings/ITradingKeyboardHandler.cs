/*
 * Connects to a trading keyboard, reports key presses and disconnection through events, and checks
 * whether one is plugged in.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    public interface ITradingKeyboardHandler
    {
        bool Connect();
        void Disconnect();
        bool IsConnected { get; }
        event EventHandler<TradingKeyEventArgs> TradingKeyPressed;
        event EventHandler TradingKeyboardDisconnected;

        bool IsTradingKeyboardPluggedIn();
    }
}
