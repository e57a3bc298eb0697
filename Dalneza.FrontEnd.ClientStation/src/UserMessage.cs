/*
 * Static helpers that show modal message boxes through UserMessageBox, choosing buttons, icon and
 * default button per call. The Warning and Error overloads with an exception fold the exception
 * chain into the text via BuildMessageText, and the error-code overloads format the code as hex
 * into a localized layout. Most overloads that take a ClientStationException, an inner exception
 * or an error code reset the cursor before showing the box. Every method returns the DialogResult
 * of the box it shows.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation
{
    #region UserMessage
    public static class UserMessage
    {
        /// <summary>
        /// Shorthand that reads ClientStation.Strings anew on each access, so the localized texts
        /// below come from the shared resource object.
        /// </summary>
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;

        #region AskQuestion
        //----------------------------------------------------------------------------------------------------
        // AskQuestion
        //----------------------------------------------------------------------------------------------------
        public static DialogResult AskQuestion( string message, bool makeYesButtonDefault = false, bool includeCancelButton = false, IWin32Window owner = null )
        {
            // When makeYesButtonDefault is false the second button, No, is the default, so
            // pressing Enter does not confirm by accident.
            MessageBoxDefaultButton defaultButton = ( makeYesButtonDefault ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2 );
            // Cancel is added as a third button only on request; the result may then be
            // DialogResult.Cancel as well as Yes or No.
            MessageBoxButtons msgButtons = ( includeCancelButton ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo );

            return UserMessageBox.Show( owner, message, msgButtons, MessageBoxIcon.Information, defaultButton );
        }
        #endregion

        #region Information methods
        //----------------------------------------------------------------------------------------------------
        // Information methods
        //----------------------------------------------------------------------------------------------------
        public static DialogResult Information( string message )
        {
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Information );
        }
        public static DialogResult Information( string message, string linkMessage, string linkUrl )
        {
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Information, linkMessage, linkUrl );
        }
        #endregion

        #region Warning methods
        //----------------------------------------------------------------------------------------------------
        // Warning methods
        //----------------------------------------------------------------------------------------------------
        public static DialogResult Warning( string message )
        {
            // The null binds to the (string, Exception) overload, and BuildMessageText leaves the
            // message unchanged when the exception is null.
            return Warning( message, null );
        }
        public static DialogResult Warning( string message, string linkMessage, string linkUrl )
        {
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Warning, linkMessage, linkUrl );
        }
        public static DialogResult Warning( string message, int errorCode, string linkMessage, string linkUrl )
        {
            // The code is shown as eight lowercase hex digits in invariant culture, e.g. 255
            // becomes "000000ff" and -1 becomes "ffffffff"; the layout string places message and
            // code.
            message = String.Format( Strings.ErrorWithErrorCodeLayout2, message, errorCode.ToString( "x8", CultureInfo.InvariantCulture ) );

            // Resets the pointer to the default arrow before the modal box appears.
            Cursor.Current = Cursors.Default;
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Warning, linkMessage, linkUrl );
        }
        public static DialogResult Warning( ClientStationException e )
        {
            // The outer exception's message becomes the lead text, and only its inner chain is
            // appended as additional information.
            return Warning( e.Message, e.InnerException );
        }

        public static DialogResult Warning( string message, Exception e )
        {
            message = BuildMessageText( message, e );

            Cursor.Current = Cursors.Default;
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Warning );
        }

        #endregion

        #region Error methods
        //----------------------------------------------------------------------------------------------------
        // Error methods
        //----------------------------------------------------------------------------------------------------
        public static DialogResult Error( string message )
        {
            // Like Warning(message), this binds to the (string, Exception) overload with no
            // exception, so the text stays as given.
            return Error( message, null );
        }

        public static DialogResult Error( string message, int errorCode, string linkMessage, string linkUrl )
        {
            message = String.Format( Strings.ErrorWithErrorCodeLayout2, message, errorCode.ToString( "x8", CultureInfo.InvariantCulture ) );

            Cursor.Current = Cursors.Default;
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Error, linkMessage, linkUrl );
        }

        public static DialogResult Error( ClientStationException e )
        {
            // Same split as the Warning overload: the outer message leads, and the inner chain is
            // listed below it.
            return Error( e.Message, e.InnerException );
        }

        public static DialogResult Error( string message, Exception e )
        {
            message = BuildMessageText( message, e );

            Cursor.Current = Cursors.Default;
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Error );
        }

        /// <summary>
        /// linkDelegate is passed on to UserMessageBox together with the link text and URL.
        /// </summary>
        public static DialogResult Error( string message, Exception e, string linkMessage, string linkUrl, Func<DialogResult> linkDelegate )
        {
            message = BuildMessageText( message, e );

            Cursor.Current = Cursors.Default;
            return UserMessageBox.Show( message, MessageBoxButtons.OK, MessageBoxIcon.Error, linkMessage, linkUrl, linkDelegate );
        }

        #endregion

        /// <summary>
        /// A null exception returns the message as is; otherwise a blank line, a localized header
        /// and each message in the chain are appended.
        /// </summary>
        public static string BuildMessageText( string message, Exception e )
        {
            if( e != null )
            {
                StringBuilder sb = new StringBuilder();
                sb.Append( Environment.NewLine );
                sb.Append( Environment.NewLine );
                sb.Append( Strings.UserMessageAdditionalInformation );

                Exception nextException = e;
                // Walks from e itself down through InnerException, so for e "A" wrapping "B" the
                // result is message, a blank line, the header, then "A" and "B" on their own
                // lines.
                for( ; nextException != null; nextException = nextException.InnerException )
                {
                    sb.Append( Environment.NewLine );
                    sb.Append( nextException.Message );
                }

                if( sb.Length > 0 )
                {
                    message += sb.ToString();
                }
            }

            return message;
        }
    }
    #endregion
}
