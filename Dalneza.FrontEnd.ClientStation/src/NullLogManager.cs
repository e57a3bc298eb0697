namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The log manager used before logging is set up: every logger it gives is a <see cref="NullLog"/>.
    /// </summary>
    public sealed class NullLogManager : ILogManager
    {
        private readonly string _baseName;

        public NullLogManager()
            : this(string.Empty)
        {
        }

        private NullLogManager(string baseName)
        {
            _baseName = baseName;
        }

        public string BaseName => _baseName;

        public ILog GetLogger(string name)
        {
            return new NullLog();
        }

        public ILogManager GetLogManager(string appendName)
        {
            return new NullLogManager(_baseName + appendName);
        }
    }
}
