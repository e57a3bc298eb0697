/*
 * Shows user messages at several severities, either as a dialog or on the module's info bar. Each
 * public overload forwards to DoMessage. DoMessage moves the call onto the plug-in's UI thread
 * with BeginInvoke when needed, so the caller may return before anything is shown. DoMessageUI
 * then normalises the text and routes it by display method and severity, showing LegalError in the
 * same way as Error. ResetMessage clears the info bar through the same thread check.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public static class UIMessageUtils
	{
		/// <summary>
		/// Params are applied with string.Format only when non-null. A trailing ".." becomes ".", a
		/// trailing "..." is kept, and a trailing letter or digit gets a period. For example,
		/// "Saved.." gives "Saved.", "Done" gives "Done.", and "Failed!" stays unchanged.
		/// </summary>
		private static string ConstructMessage(string message, params object[] descriptionParams)
		{
			string msg;
			if (descriptionParams != null)
			{
				msg = string.Format(message, descriptionParams);
			}
			else
			{
				msg = message;
			}
			// The length check means a bare ".." is left as it is, and since it ends in '.', no
			// period is added.
			if (msg.Length > 2)
			{
				if (!msg.EndsWith("..."))
				{
					if (msg.EndsWith(".."))
					{
						msg = msg.Remove(msg.Length - 1, 1);
					}
				}
			}
			if (msg.Length > 0)
			{
				if (char.IsLetterOrDigit(msg[msg.Length - 1]))
					msg += ".";
			}
			return msg;
		}
		private delegate void DoMessageDelegate(
			ModulePlugIn modulePlugin,
			DisplayMethod displayAs, MessageType msgType,
			string message,
			Exception ex, params object[] descriptionParams);
		private delegate void ResetMessageDelegate(ModulePlugIn modulePlugin, DisplayMethod displayAs);
		public delegate void ErrorHandlerWithMessage(Exception ex, string message);
		public enum DisplayMethod
		{
			Dialog = 0, InfoBar = 1
		}
		private enum MessageType
		{
			Error = 0, Warning = 1, Information = 2, LegalError = 3
		}

		private static void DoMessage(
			ModulePlugIn modulePlugin,
			DisplayMethod displayAs, MessageType msgType,
			string message,
			Exception ex, params object[] descriptionParams)
		{
			// The message and its arguments are passed through BeginInvoke, so formatting happens
			// on the UI thread. Without a plug-in, the call runs on the caller's thread.
			if (modulePlugin != null && modulePlugin.InvokeRequired)
			{
				modulePlugin.BeginInvoke(
					new DoMessageDelegate(DoMessageUI),
					modulePlugin, displayAs, msgType, message, ex, descriptionParams);
			}
			else
			{
				DoMessageUI(modulePlugin, displayAs, msgType, message, ex, descriptionParams);
			}
		}

		private static void DoMessageUI(
			ModulePlugIn modulePlugin,
			DisplayMethod displayAs,
			MessageType msgType,
			string message,
			Exception ex, params object[] descriptionParams)
		{
			string s = ConstructMessage(message, descriptionParams);
			if (displayAs == DisplayMethod.Dialog)
			{
				switch (msgType)
				{
					case MessageType.Error:
					case MessageType.LegalError:
						UserMessage.Error(s);
						break;
					case MessageType.Warning:
						UserMessage.Warning(s);
						break;
					case MessageType.Information:
						UserMessage.Information(s);
						break;
				}
			}
			else if (DisplayMethod.InfoBar == displayAs)
			{
				// The id starts as Error, so any severity not listed below still shows as an
				// error.
				int messageId = (int)ToolStripMessages.Error;
				switch (msgType)
				{
					case MessageType.Error:
					case MessageType.LegalError:
						messageId = (int)ToolStripMessages.Error;
						break;
					case MessageType.Warning:
						messageId = (int)ToolStripMessages.Warning;
						break;
					case MessageType.Information:
						messageId = (int)ToolStripMessages.Info;
						break;
				}
				// Without a plug-in, no info bar is available. With no shell, a message box titled
				// "Error" appears whatever the severity. Otherwise the text is only logged as an
				// error with a "News2:" prefix.
				if (modulePlugin != null)
				{
					modulePlugin.Host.ShowMessage(modulePlugin, s, messageId);
				}
				else
				{
					if (ClientStation.Shell == null)
					{
						MessageBox.Show(s, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
						ClientStation.Log.ErrorFormat("News2: {0}", s);
				}
			}
		}
		/// <summary>
		/// An empty text with the None id clears the bar. A null plug-in does nothing.
		/// </summary>
		private static void ResetMessageUI(ModulePlugIn modulePlugin, DisplayMethod displayAs)
		{
			if (modulePlugin != null)
			{
				modulePlugin.Host.ShowMessage(modulePlugin, string.Empty, (int)ToolStripMessages.None);
			}		
		}

		/// <summary>
		/// The overloads without params pass null, so the message is used as is and braces in it
		/// are not treated as format items. The params overloads always go through string.Format.
		/// </summary>
		public static void LegalError(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message, Exception ex)
		{
			DoMessage(modulePlugin, displayAs, MessageType.LegalError, message, ex, null);
		}
		public static void LegalError(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
		{
			DoMessage(modulePlugin, displayAs, MessageType.LegalError, message, ex, descriptionParams);
		}

		public static void Error(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message, Exception ex)
		{
			DoMessage(modulePlugin, displayAs, MessageType.Error, message, ex, null);
		}
		public static void Error(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
		{
			DoMessage(modulePlugin, displayAs, MessageType.Error, message, ex, descriptionParams);
		}

		public static void Warning(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message, Exception ex)
		{
			DoMessage(modulePlugin, displayAs, MessageType.Warning, message, ex, null);
		}
		public static void Warning(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
		{
			DoMessage(modulePlugin, displayAs, MessageType.Warning, message, ex, descriptionParams);
		}

		public static void Information(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message)
		{
			DoMessage(modulePlugin, displayAs, MessageType.Information, message, null, null);
		}
		public static void Information(ModulePlugIn modulePlugin,
			DisplayMethod displayAs, string message, params object[] descriptionParams)
		{
			DoMessage(modulePlugin, displayAs, MessageType.Information, message, null, descriptionParams);
		}

		/// <summary>
		/// Only the info bar holds a message that can be cleared, so dialog calls and calls without
		/// a plug-in do nothing.
		/// </summary>
		public static void ResetMessage(ModulePlugIn modulePlugin, DisplayMethod displayAs)
		{
			if (DisplayMethod.InfoBar == displayAs && modulePlugin != null)
			{
				if (modulePlugin.InvokeRequired)
				{
					modulePlugin.BeginInvoke(new ResetMessageDelegate(ResetMessageUI), modulePlugin, displayAs);
				}
				else
				{
					ResetMessageUI(modulePlugin, displayAs);
				}
			}
		}
	}
}
