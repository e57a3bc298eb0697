using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Argument of the FileDownload ProgressChange event
	/// </summary>
	public class FileDownloadProgressEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Count-based progress; File stays null.
		/// </summary>
		public FileDownloadProgressEventArgs(int current, int total, string text)
		{
			Current = current;
			Total = total;
			Text = text;
		}

		/// <summary>
		/// File-based progress; Total, Current and Text stay at their defaults.
		/// </summary>
		public FileDownloadProgressEventArgs(IDownloadableFile file)
		{
			File = file;
		}

		public int Total { get; private set; }
		public int Current { get; private set; }
		public string Text { get; private set; }
		/// <summary>
		/// The file being downloaded.  Null when the progress is reported as a count.
		/// </summary>
		public IDownloadableFile File { get; private set; }
	}
}
