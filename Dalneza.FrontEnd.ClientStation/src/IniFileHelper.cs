using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;

namespace Dalneza.FrontEnd.ClientStation {
	/// <summary>
	/// Helper class for accessing ini files in either a directory or isolated storage
	/// </summary>
	public sealed class IniFileHelper {
		private readonly string _fileName;

		/// <summary>
		///	Constructor
		/// </summary>
		///	<param name="fileName">IniFile to read/write</param>
		/// <exception cref="ArgumentException">If filename is null or an empty string</exception>
		public IniFileHelper(string fileName) {
			// A null or empty name is rejected at construction, so the instance ReadValue never
			// hits the file name check in the static overload.
			if (string.IsNullOrEmpty(fileName)) {
				throw new ArgumentException("Invalid parameter value.", "fileName");
			}
			_fileName = fileName;
		}

		/// <summary>
		///	Method to get INI settings in the specified file
		///	if setting is in a Windows folder. This is our legacy way.
		///	Some settings (reports, cache locations) will be stored in a USER folder.
		///	See ClientStationUserSettings for that implementation.
		/// </summary>
		///	<param name="section">In .ini file section within the [ ] brackets, "abc" would correspond to [abc] format in file.</param>
		///	<param name="key">Within a section, the name of the key, usually on left of '=' character or '=' missing</param>
		///	<returns>The value -- on right side of '=', or if no '=' sign, then nothing (empty string)</returns> 
		public string ReadValue(string section, string key) {
			return ReadValue(_fileName, section, key);
		}

		/// <summary>
		///	Method to get INI settings in the specified file
		///	if setting is in a Windows folder. This is our legacy way.
		///	Some settings (reports, cache locations) will be stored in a USER folder.
		///	See ClientStationUserSettings for that implementation.
		/// </summary>
		///	<param name="fileName">.ini file name</param>
		///	<param name="section">In .ini file section within the [ ] brackets, "abc" would correspond to [abc] format in file.</param>
		///	<param name="key">Within a section, the name of the key, usually on left of '=' character or '=' missing</param>
		///	<returns>The value -- on right side of '=', or if no '=' sign, then nothing (empty string)</returns>
		///	<exception cref="ArgumentException">If filename is null or an empty string</exception>
		public static string ReadValue(string fileName, string section, string key) {
			if (string.IsNullOrEmpty(fileName)) {
				throw new ArgumentException("Invalid parameter value.", "fileName");
			}
			if (string.IsNullOrEmpty(section)) {
				section = "";
			}
			if (string.IsNullOrEmpty(key)) {
				throw new ArgumentException("Invalid parameter value.", "key");
			}

			// do everything in lowercase to ignore case
			var lowerKey = key.ToLower(CultureInfo.InvariantCulture).Trim();
			var lowerSection = section.ToLower(CultureInfo.InvariantCulture);

			// A missing file is not an error and gives an empty string.
			if (File.Exists(fileName)) {
				try {
					using (var reader = new StreamReader(fileName)) {
						var sectionFound = false;
						// An empty or null section means keys are matched from the top of the file
						// without looking for any header, so a key before the first header can be
						// read.
						var searchSectionEnabled = (lowerSection.Length > 0);
						var line = "";

						while (line != null) {
							line = reader.ReadLine();
							if (line != null) {
								line = line.Trim();

								// skip over comments and blank lines
								if (line.Length != 0 &&
								    line.Substring(0, 1) != ";") {

									// skip over old comments (single / with no =)
									if (line.Length <= 1 ||
									    line.Substring(0, 2) != "//") {
										if (sectionFound || !searchSectionEnabled) {
											// Once inside the wanted section, the next header line
											// ends the search with an empty result; without a
											// section, headers are not special and any matching
											// key in the file is returned.
											if ((searchSectionEnabled) &&
											    (line.Substring(0, 1) == "[")) {
												// don't keep going after we've found next section header
												return "";
											}
											var pos = line.IndexOf("=");
											// A line with no '=' yields an empty read key, and an
											// empty key is rejected above, so such a line never
											// matches; pos + 1 below is then at least 1.
											var readKey = pos >= 0 ? line.Substring(0, pos).ToLower(CultureInfo.InvariantCulture).Trim() : "";
											if (lowerKey == readKey) {
												// found it. return the rest of the string
												return line.Substring(pos + 1).Trim();
											}
											continue;
										}
										var contentFromLine = line.ToLower(CultureInfo.InvariantCulture);

										// Headers are compared after trimming and lowercasing the
										// whole line, so "[ABC]" matches section "abc" but "[ abc
										// ]" does not.
										if (contentFromLine == "[" + lowerSection + "]") {
											sectionFound = true;
										}
									}
								}
							}
						}
					}
				}
				catch (Exception e) {
					// Critical exceptions are rethrown; any other read failure is traced and the
					// method falls through to return an empty string, the same result as a missing
					// key.
					if (Util.IsCriticalException(e))
						throw;
					Trace.WriteLine("Failed to read from file: \"" + fileName + "\"");
				}
			}

			// not found
			return "";
		}
	}
}
