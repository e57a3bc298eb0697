/*
 * Byte codes of the trading keyboard's keys, grouped as digits, order keys, amount keys, free keys
 * and terminal keys; Key0 to Key9 alias the digit names.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    /// <summary>
    /// Backed by byte, so every value must fit 0 to 255; the highest here is Terminal22 at 222.
    /// </summary>
    public enum TradingKey : byte
    {
        None = 0,

        //numbers:
        One = 1, Two = 2, Three = 3, Four = 4, Five = 5, Six = 6, Seven = 7, Eight = 8, Nine = 9, Zero = 10, Decimal = 13, Enter = 14,

        //order:
        InstrumentOne = 33, InstrumentTwo = 34, InstrumentThree = 35, InstrumentFour = 36, InstrumentFive = 37, InstrumentSix = 38, InstrumentSeven = 39,
        InstrumentEight = 40,
        Arm = 122, Enable = 126, Buy = 123, Sell = 117, Account = 172, AmountDown = 173, AmountUp = 174,

        //amount:
        AmountOne = 161, AmountTwo = 162, AmountThree = 163, AmountFour = 164,

        //frees
        FreeOne = 241, FreeTwo = 242, FreeThree = 243, FreeFour = 244, FreeFive = 245, FreeSix = 246,

        // Names the callers use for the keys above, and the terminal keys.
        Key0 = Zero,
        Key1 = One,
        Key2 = Two,
        Key3 = Three,
        Key4 = Four,
        Key5 = Five,
        Key6 = Six,
        Key7 = Seven,
        Key8 = Eight,
        Key9 = Nine,
        /// <summary>
        /// Terminal1 to Terminal22 take 201 to 222, so TerminalN equals 200 + N.
        /// </summary>
        Terminal1 = 201,
        Terminal2 = 202,
        Terminal3 = 203,
        Terminal4 = 204,
        Terminal5 = 205,
        Terminal6 = 206,
        Terminal7 = 207,
        Terminal8 = 208,
        Terminal9 = 209,
        Terminal10 = 210,
        Terminal11 = 211,
        Terminal12 = 212,
        Terminal13 = 213,
        Terminal14 = 214,
        Terminal15 = 215,
        Terminal16 = 216,
        Terminal17 = 217,
        Terminal18 = 218,
        Terminal19 = 219,
        Terminal20 = 220,
        Terminal21 = 221,
        Terminal22 = 222,
    }
}
