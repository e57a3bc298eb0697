/*
 * Edits one text in several languages: a combo box picks a language code, and the text box shows
 * and edits that code's entry in the MultiLanguageString's Strings map. Switching language loads
 * the stored entry, while each text change writes the text back under the selected code, or under
 * the current UI culture name when none is selected or edit mode is off. InitializeControl must be
 * called after construction to fill the combo box or, outside edit mode, to show
 * MultiLanguageString.Text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    [DefaultEvent( "LanguageTextChanged" )]
    public partial class MultiLanguageTextBox : UserControl
    {
        [Category("Behavior")]
        public event EventHandler LanguageTextChanged;

        /// <summary>
        /// Set just before the control itself assigns textBox.Text on a language switch, so the
        /// TextChanged that follows stores the value but skips raising LanguageTextChanged.
        /// </summary>
        private bool _suppressNextTextChange;
        private MultiLanguageString _multiLanguageString;

        /// <summary>
        /// When false, the combo box panel is hidden and text is stored under the current UI
        /// culture name.
        /// </summary>
        private bool _editWorkSpaceMode = true;

        [Browsable( true )]
        [EditorBrowsable( EditorBrowsableState.Always )]
        [DefaultValue( true )]
        [Description( "Designer Mode" )]
        public bool EditWorkSpaceMode
        {
            get
            {
                return _editWorkSpaceMode;
            }
            set
            {
                _editWorkSpaceMode = value;
                if ( panelComboBox != null )
                {
                    panelComboBox.Visible = _editWorkSpaceMode;
                }
                Refresh();

            }
        }

        [Browsable( true )]
        [EditorBrowsable( EditorBrowsableState.Always )]
        [DefaultValue( true )]
        [Description("Text displayed in a Multiline textbox.")]
        public bool TextBoxMultiLine
        {
            get
            {
                return textBox.Multiline;
            }
            set
            {
                textBox.Multiline = value;

                // Single-line mode caps the control at the combo box height and 400 pixels wide; a
                // MaximumSize of 0 by 0 removes the cap again.
                if ( value == false )
                {
                    MaximumSize = new Size( 400, comboBoxLanguageCode.Height );
                    Height = comboBoxLanguageCode.Height;
                }
                else
                {
                    MaximumSize = new Size( 0, 0 );
                }

            }
        }

        #region Properties

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public MultiLanguageString MultiLanguageString
        {
            get
            {
                // Created lazily on first read; both handlers use the field directly, so text
                // edits are not recorded until this getter or the setter has run.
                if ( _multiLanguageString == null )
                    _multiLanguageString = new MultiLanguageString();
                return _multiLanguageString;
            }

            set
            {
                _multiLanguageString = value;
                // Shows the selected language's entry at once; this assignment is not suppressed,
                // so the TextChanged it raises also reports LanguageTextChanged.
                if ( textBox != null && value != null  && _multiLanguageString != null && comboBoxLanguageCode != null && comboBoxLanguageCode.SelectedItem != null )
                {
                    textBox.Text = _multiLanguageString.Strings[comboBoxLanguageCode.SelectedItem.ToString()];
                }

                Refresh();
            }
        }

        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public override string Text
        {
            get
            {
                return textBox.Text;
            }

            set
            {
                textBox.Text = value;
            }
        }

        #endregion

        public MultiLanguageTextBox()
        {
            InitializeComponent();
        }

        public void InitializeControl()
        {
            if ( _editWorkSpaceMode)
            {
                if ( comboBoxLanguageCode != null )
                {
                    List<string> list = new List<string>();
                    // Codes are trimmed to match the trimmed combo value used as a key, and the
                    // current UI culture is then preselected.
                    for ( int i = 0; i < ClientStation.Shell.LanguageCodes.Count; i++ )
                    {
                        list.Add( ClientStation.Shell.LanguageCodes[i].Trim() );
                    }
                    comboBoxLanguageCode.DataSource = list;
                    comboBoxLanguageCode.SelectedItem = CultureInfo.CurrentUICulture.Name;
                }
            }
            else
            {
                this.textBox.Text = MultiLanguageString.Text;
            }
        }

        public void SelectText()
        {
            textBox.Select( 0, textBox.Text.Length );
            textBox.Focus();
        }

        private void comboBoxLanguageCode_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( _editWorkSpaceMode )
            {
                string strCmbValue = comboBoxLanguageCode.SelectedValue.ToString().Trim();
                string strDictionaryValue = "";

                if ( _multiLanguageString != null && _multiLanguageString.Strings.TryGetValue( strCmbValue, out strDictionaryValue ) )
                {
                    // The flag is set only when the text actually differs, since an equal
                    // assignment raises no TextChanged and would leave the flag set to swallow the
                    // user's next edit.
                    if ( textBox.Text != strDictionaryValue )
                    {
                        _suppressNextTextChange = true;
                        textBox.Text = strDictionaryValue;
                    }
                }
                else
                {
                    string defaultString;
                    // With no entry for the chosen language, the default language's text is copied
                    // into that slot as a starting point; if the default has none either, the map
                    // and text box are left as they are.
                    if ( _multiLanguageString != null && _multiLanguageString.Strings.TryGetValue( ClientStation.Shell.Settings.DefaultLanguageCode, out defaultString ) )
                    {
                        _multiLanguageString.Strings[strCmbValue] = defaultString;
                        if ( textBox.Text != defaultString )
                        {
                            _suppressNextTextChange = true;
                            textBox.Text = defaultString;
                        }
                    }
                }
            }
        }

        private void textBox_TextChanged( object sender, EventArgs e )
        {
            string comboString = string.Empty;

            if ( _editWorkSpaceMode )
            {
                if ( comboBoxLanguageCode.Items.Count > 0 && comboBoxLanguageCode.SelectedValue != null )
                {
                    comboString = comboBoxLanguageCode.SelectedValue.ToString();
                }
                else
                {
                    comboString = CultureInfo.CurrentUICulture.Name;
                }
            }
            else
            {
                comboString = CultureInfo.CurrentUICulture.Name;
            }

            if ( _multiLanguageString != null )
            {
                // The text is stored before the suppression check, so loads made by the control
                // still keep the map in step; only the event is skipped, and clearing the flag
                // limits it to one change.
                _multiLanguageString.Strings[comboString] = textBox.Text;

                if ( _suppressNextTextChange )
                {
                    _suppressNextTextChange = false;
                    return;
                }

                LanguageTextChanged.SafeInvoke( this, EventArgs.Empty );
            }
        }
    }
}
