using System;
using System.IO;

using Dalneza.FrontEnd.ClientStation.Properties;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    /// <summary>
    /// Immutable representation of an event in the settings
    /// </summary>
    public class NotificationSetting : IEquatable<NotificationSetting>
    {
        /// <summary>
        /// Value referring to the built in or system notificaiton sound to use as alert
        /// </summary>
        private readonly BuiltInOrSystemSound _builtInOrSystemSound;

        /// <summary>
        /// Value referring to a custom sound path, overrides any built in alert sounds
        /// </summary>
        private string _customSoundPath = string.Empty;

        /// <summary>
        /// Value of the path to a the temp file containing the built in sound 
        /// </summary>
        private string _builtInTempSoundPath = string.Empty;

        /// <summary>
        /// Default constructor taking in notification event
        /// </summary>
        /// <param name="builtInOrSystemSound">built in or system notification type to use</param>
        /// <param name="customSoundPath">custom sound path to use instead of the built in or system sound</param>
        public NotificationSetting(BuiltInOrSystemSound builtInOrSystemSound, string customSoundPath)
        {
            // The built-in sound is fixed at construction; only the custom path can differ between
            // two instances with the same sound.
            _builtInOrSystemSound = builtInOrSystemSound;
            // Goes through the setter so a null path is stored as an empty string, which SoundPath
            // and IsBuiltInOrSystemSound read as "no custom sound".
            CustomSoundPath = customSoundPath;

            // Extracted even when a custom path is set, so the temp file exists if the custom path
            // is later cleared in a new instance.
            ExtractBuiltInSound();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="eventSetting">event setting to copy from</param>
        public NotificationSetting(NotificationSetting eventSetting)
        {
            // Copies the already extracted temp path instead of extracting again, so copying never
            // touches the disk.
            _builtInOrSystemSound = eventSetting.BuiltInOrSystemSound;
            CustomSoundPath = eventSetting.CustomSoundPath;
            _builtInTempSoundPath = eventSetting._builtInTempSoundPath;
        }

        /// <summary>
        /// Gets the sound path to the built in sound or the custom sound as needed
        /// </summary>
        public string SoundPath => String.IsNullOrEmpty(CustomSoundPath) ? _builtInTempSoundPath : CustomSoundPath;

        /// <summary>
        /// Gets the path to the custom sound if any
        /// </summary>
        public string CustomSoundPath
        {
            get => _customSoundPath;
            private set => _customSoundPath = value ?? String.Empty;
        }

        /// <summary>
        /// Gets the built in notification sound the custom sound has overridden
        /// </summary>
        public BuiltInOrSystemSound BuiltInOrSystemSound => _builtInOrSystemSound;

        /// <summary>
        /// Gets a value indicating whether the sound setting uses a built in or system sound
        /// </summary>
        /// <returns><c>true</c> if the setting uses a built in sound</returns>
        public bool IsBuiltInOrSystemSound()
        {
            return String.IsNullOrEmpty(CustomSoundPath);
        }

        /// <summary>
        /// Get the built in or system sound from the assembly and writes it to a temp file
        /// </summary>
        private void ExtractBuiltInSound()
        {
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            Stream stream = ClientStation.Resources.GetSoundStream(BuiltInOrSystemSound);
            // Some enum values have no embedded resource; the temp path then stays empty and
            // SoundPath returns empty for them.
            if (stream == null)
            {
                return;
            }

            string tempDirPath = ClientStation.Shell.GetLocalGenericApplicationDataFolder();
            // One file per sound value, so every instance with the same sound overwrites the same
            // file rather than creating new ones.
            string fileName = "Sound_" + BuiltInOrSystemSound + ".Wav";
            string tempPath = Path.Combine(tempDirPath, fileName);

            try
            {
                // FileMode.Create truncates an existing file; FileShare.None makes a concurrent
                // writer or player of the same file fail here, which is logged below.
                using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    Util.CopyStream(fileStream, stream);
                    fileStream.Flush();
                }
                // Set only after a complete write, so a failed extraction leaves the path empty
                // rather than pointing at a partial file.
                _builtInTempSoundPath = tempPath;
            }
            catch (Exception ex)
            {
                // Only non-critical exceptions are swallowed; the setting is still usable, just
                // without a built-in sound path.
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }

                ClientStation.Log.Error("SettingsStore.NotificationSetting: Unable to extract and write sound to file " + tempPath, ex);
            }
        }

        /// <summary>
        /// Compares to another event setting for equality
        /// </summary>
        /// <param name="other">The event setting to compare with</param>
        /// <returns>True if <see cref="NotificationSetting"/> contains the same settings as the other one. False otherwise.</returns>
        public bool Equals(NotificationSetting other)
        {
            // Compares the sound and custom path only; the temp path is derived, so it is left
            // out. A null argument throws.
            return BuiltInOrSystemSound.Equals(other.BuiltInOrSystemSound) && String.Equals(CustomSoundPath, other.CustomSoundPath);
        }
    }
}
