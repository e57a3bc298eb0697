using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.IO
{
	/// <summary>
	/// Rotates a log file into numbered siblings path.1 to path.N, with path.1 the newest and at
	/// most N kept.
	/// </summary>
	public class Archive
	{
		private readonly string _fullPath;
		private readonly int _fileSize;
		private readonly int _fileCount;

		private string[] _archives;

		public Archive(string path, int fileSize, int fileCount)
		{
			if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");
			if (fileSize <= 0) throw new ArgumentOutOfRangeException("fileSize", "Value must be greater than zero.");
			if (fileCount <= 0) throw new ArgumentOutOfRangeException("fileCount", "Value must be greater than zero.");

			_fullPath = path;
			_fileSize = fileSize;
			_fileCount = fileCount;

			LoadArchive();
		}

		public void EnsureArchive()
		{
			EnsureArchiveNotCorrupted();

			var logFileInfo = new FileInfo(_fullPath);
			if (logFileInfo.Exists && logFileInfo.Length > _fileSize)
			{
				ShiftArchives();
			}
		}

		private void LoadArchive()
		{
			// Only files named like the log plus a dot are picked up; they are ordered by their
			// numeric suffix to form the archive order.
			var archives = Directory.GetFiles(Path.GetDirectoryName(_fullPath), Path.GetFileName(_fullPath) + ".*", SearchOption.TopDirectoryOnly)
				.OrderBy(GetArchiveIndex).ThenBy(f => f, StringComparer.Ordinal).ToArray();
			// The log itself sorts first and is dropped from the archive list.
			if (archives.FirstOrDefault() == _fullPath)
			{
				_archives = archives.Skip(1).ToArray();
			}
			else
			{
				_archives = archives;
			}
		}

		private void EnsureArchiveNotCorrupted()
		{
			bool isCorrupted = false;
			for (int i = 0; i < _archives.Length; i++)
			{
				var fileName = GetNextArchiveFileName(i + 1);
				// Archives must run path.1, path.2 and so on with no gap; any mismatch deletes
				// them all rather than risk mixing up the order.
				if (_archives[i] != fileName)
				{
					isCorrupted = true;
					break;
				}
			}

			if (isCorrupted)
			{
				// Delete corrupted archive
				foreach (var archive in _archives)
				{
					File.Delete(archive);
				}

				_archives = new string[0];
			}
		}

		private int GetArchiveIndex(string file)
		{
			if (file == _fullPath) return 0;
			int index;
			if (file.Length > _fullPath.Length + 1 && int.TryParse(file.Substring(_fullPath.Length + 1), out index) && index > 0)
			{
				return index;
			}
			return int.MaxValue;
		}

		private string GetNextArchiveFileName(int counter)
		{
			return _fullPath + "." + counter;
		}

		private void ShiftArchives()
		{
			var targets = CreateDestinationArchives();
			var sources = new List<string>(_archives.Length + 1) { _fullPath };
			sources.AddRange(_archives);

			// Moves run oldest first so each target is free before the next file moves into it;
			// anything at or past the empty target is deleted.
			for (int i = sources.Count - 1; i >= 0; i--)
			{
				MoveFile(sources[i], i < targets.Count ? targets[i] : string.Empty);
			}

			LoadArchive();
		}

		private List<string> CreateDestinationArchives()
		{
			// Create list with destination file names
			List<string> targetArchives = new List<string>(_fileCount + 1);
			for (int i = 1; i <= _fileCount; i++)
			{
				targetArchives.Add(_fullPath + "." + i);
			}
			// The empty target marks the slot past the limit: whatever would land there is
			// deleted.
			targetArchives.Add(string.Empty);
			return targetArchives;
		}

		private static void MoveFile(string source, string destination)
		{
			if (File.Exists(destination))
			{
				File.Delete(destination);
			}
			if (destination == string.Empty)
			{
				File.Delete(source);
			}
			else
			{
				File.Move(source, destination);
			}
		}
	}
}
