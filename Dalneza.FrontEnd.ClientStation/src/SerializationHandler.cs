/*
 * Reads named values from a SerializationInfo with a fallback default and turns read failures into
 * entries in a static error list and a static error level rather than letting them escape. All
 * handlers share this state, so one load can collect failures from many objects. During a load,
 * GetValue only raises the level: NoError to Warning, or anything to Error. GetStatusText then
 * builds one user message from every collected error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>   Handler, used when deserializing.  </summary>
    public class SerializationHandler
    {
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        private static ILog Log => ClientStation.Log;

        public enum ErrorLevel
        {
            NoError         = 0,
            Warning        = 1,
            Error     = 2,
            // The workspace's name for the failed state, where the error list tells what failed.
            Exception = Error,
        }

        /// <summary>
        /// All three aliases equal LogNothing, so with any of them GetValue still records the error
        /// text but changes neither the state nor the log.
        /// </summary>
        public enum MissingValueLogAction
        {
            LogNothing,
            LogWarning,
            LogError,
            Silent = LogNothing,
            Ignore = LogNothing,
            DoNotLogMissingValue = LogNothing,
        }

        /// <summary>
        /// The StreamingContext is not stored; only the SerializationInfo is used.
        /// </summary>
        public SerializationHandler(SerializationInfo info, StreamingContext c)
        {
            Info = info;
        }

        /// <summary>
        /// Static, so one failure marks the whole workspace load; it is never reset here.
        /// Setting it back to NoError also clears the collected errors.
        /// </summary>
        private static ErrorLevel s_serializationState;
        public static ErrorLevel SerializationState
        {
            get { return s_serializationState; }
            set
            {
                if (value == ErrorLevel.NoError)
                {
                    s_errorList.Clear();
                }
                s_serializationState = value;
            }
        }

        /// <summary>
        /// Shared across all handlers; cleared when SerializationState is reset to NoError, so
        /// each load reports only its own errors.
        /// </summary>
        private static readonly List<string> s_errorList = new List<string>();

        private static string BuildStatusText(IEnumerable<string> errors)
        {
            // Message layout: heading, blank line, reason line, one line per error indented by two
            // spaces, two blank lines, then a closing sentence chosen by the state. Each error is
            // also written to the log.
            string st = Strings.ErrorLoadingWorkspace + Environment.NewLine + Environment.NewLine;
            st += Strings.ErrorLoadingWorkspaceReason + Environment.NewLine;
            foreach (var s in errors)
            {
                st += "  " + s + Environment.NewLine;
                Log.Error(@"Workspace error: """ + s + @"""");
            }
            st += Environment.NewLine + Environment.NewLine;
            // Only Error selects the cannot-restore text; Warning and NoError both end with the
            // parameters-missing text.
            if (SerializationState == ErrorLevel.Error)
            {
                st += Strings.ErrorLoadingWorkspaceCannotRestore;
            }
            else
            {
                st += Strings.ErrorLoadingWorkspaceParametersMissing;
            }
            return st;
        }

        public static string GetStatusText()
        {
            // The list is shared, so the text includes errors from every handler since the last
            // reset to NoError.
            return BuildStatusText(s_errorList);
        }

        public SerializationInfo Info { get; private set; }

        public T GetValue<T>(string name, T defaultValue)
        {
            // This overload treats a missing name as a warning.
            return GetValue(name, defaultValue, MissingValueLogAction.LogWarning);
        }

        public T GetValue<T>(string name, T defaultValue, MissingValueLogAction action)
        {
            // The default is used whenever reading fails, and also when the stored value is null.
            T value = defaultValue;
            try
            {
                value = (T)Info.GetValue(name, typeof(T));
                if (value == null)
                {
                    value = defaultValue;
                }
            }
            catch (SerializationException)
            {
                // The error text is added for every action, including LogNothing, so a silently
                // missing value still appears in GetStatusText.
                s_errorList.Add(string.Format(Strings.ErrorLoadingWorkspaceBadValue1, name));
                string msg = "An element with the specified name is not found in the current instance." +
                       " When loading Workspace file property: " + name;
                if (action == MissingValueLogAction.LogError)
                {
                    SerializationState = ErrorLevel.Error;
                    Log.Error(msg);
                }
                else if (action == MissingValueLogAction.LogWarning)
                {
                    // This guard keeps a warning from lowering an earlier Error back to Warning.
                    if (SerializationState != ErrorLevel.Error)
                    {
                        SerializationState = ErrorLevel.Warning;
                    }
                    Log.Warn(msg);
                }
            }
            catch (ArgumentNullException ex)
            {
                // A null name or type always sets Error, whatever action was requested.
                SerializationState = ErrorLevel.Error;
                s_errorList.Add(string.Format(Strings.ErrorLoadingWorkspaceBadValue1, name));
                Log.Error("Name or type is a null reference. When loading Workspace file property: " + name, ex);
            }
            catch (InvalidCastException ex)
            {
                // A value that cannot be converted to T always sets Error, whatever action was
                // requested.
                SerializationState = ErrorLevel.Error;
                s_errorList.Add(string.Format(Strings.ErrorLoadingWorkspaceBadValue1, name));
                Log.Error("The value associated with name cannot be converted to type. When loading Workspace file property: " + name, ex);
            }
            // For example, if "Width" is missing and the default is 100, the caller gets 100 and
            // the name is added to the error list.
            return value;
        }

    }

}
