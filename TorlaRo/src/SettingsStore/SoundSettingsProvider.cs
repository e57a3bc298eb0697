using System.Collections.ObjectModel;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
  public interface INotificationSettingsProvider
  {
    /// <summary>
    /// Gets the path of the soundFile for a given eventName
    /// default path can a system wave name (SystemSounds.Asterisk) or a build-in sound name e.g DALNEZAOrderConnected.
    /// Do not use this method for IsEnabled.
    /// </summary>
    string GetSoundPath(string eventName);

    /// <summary>
    /// Gets the built-in sound name or sysem sound name for a given event.
    /// returns SoundEvent.DALNEZANone as a default when no notification setting has been found for the given event.
    /// Null is returned when eventName is not supported in current notificationType.    
    /// </summary>
    BuiltInOrSystemSound GetBuiltInOrSystemSound(string eventName);

    /// <summary>
    /// Indicate if this event is supported on this notification instance.
    /// </summary>
    bool IsEventSupported(string eventName);

    /// <summary>
    /// Indicates whether the audio cue function should be switched on(true) or off(false). 
    /// </summary>
    bool EnableSoundAlerts { get; }

    /// <summary>
    /// Snapshot for editing; changes reach the provider only through ApplyToParent.
    /// </summary>
    ISoundSettingsMemento GetMemento();

    /// <summary>
    /// A memento with no stored settings, as a starting point for a new set.
    /// </summary>
    ISoundSettingsMemento GetEmptyMemento();
  }

  /// <summary>
  /// Editable copy of sound settings. HasChanges tells whether ApplyToParent has anything to write.
  /// </summary>
  public interface ISoundSettingsMemento
  {
    bool EnableSoundAlerts { get; set; }

    ReadOnlyCollection<NotificationSetting> EventSettings { get; }

    bool HasChanges { get; }

    void ApplyToParent();

    NotificationSetting GetEventSetting(string eventName);

    /// <summary>
    /// Replaces the setting held for eventName in this memento only.
    /// </summary>
    void UpdateEventSetting(string eventName, NotificationSetting eventSetting);
  }
}
