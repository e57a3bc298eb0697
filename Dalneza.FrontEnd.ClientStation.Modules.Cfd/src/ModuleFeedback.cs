namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Kinds of feedback the CFD ticket shows in the Shell's message bar; the values are the icon ids
    /// ModulePlugIn.ShellShowMessage takes (304 error, 305 warning).
    /// </summary>
    internal enum ModuleFeedback
    {
        /// <summary>A value the user entered was refused by the trade logic.</summary>
        Validation = 305,
        /// <summary>An operation failed.</summary>
        Process = 304
    }
}
