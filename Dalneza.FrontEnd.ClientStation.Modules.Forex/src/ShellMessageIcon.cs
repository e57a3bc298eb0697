namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The icon ids ShellShowMessage takes, as ModulePlugIn maps the user message types to them.
    /// </summary>
    internal static class ShellMessageIcon
    {
        public const int Error = 304;
        public const int Warning = 305;
        public const int Information = 306;
    }
}
