namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// A sound played for a notification: one of the Windows system sounds or a sound built into the
    /// resources ("Sound_" + name + ".Wav").
    /// </summary>
    public enum BuiltInOrSystemSound
    {
        None,
        Asterisk,
        Beep,
        Exclamation,
        CriticalStop,
        Question,
        MarginCall,
        TradeConfirmation,
        ChatReceived,
        BroadcastMessage,
        PriceAlert,
        SystemSoundNotification,
        BuiltInAlertSound,
        BulltInFillSound,
        BulltInOrderDoneSound
    }
}
