using System;

namespace Dalneza.FrontEnd.ClientStation
{
  /// <summary>
  /// Interface for version information handler
  /// </summary>
  internal interface IVersionHandler
  {
    /// <summary>
    /// Declared here rather than through IDisposable, so a using block will not accept this type.
    /// </summary>
    void Dispose();

    bool IsModified { get;}

    bool IsCreated { get;  }

    /// <summary>
    /// Get version information for a file
    /// </summary>
    /// <param name="moduleName">Module name for file</param>
    /// <param name="fileName">Name of file to find version information</param>
    /// <returns>Complete <see cref="Version"/> number</returns>
    System.Version GetVersionInfoFromList(string moduleName, string fileName);

    /// <summary>
    /// Update version information held in this business object or a database table given a file name and version info.
    /// </summary>
    /// <param name="moduleName">Module name</param>
    /// <param name="fileName">Matching down load file name</param>
    /// <param name="ver">File version number</param>
    void UpdateVersionInfoToList(string moduleName, string fileName, Version ver);

    /// <summary>
    /// Called once per install pass and again after a rollback.
    /// </summary>
    void Close();
  }
}
