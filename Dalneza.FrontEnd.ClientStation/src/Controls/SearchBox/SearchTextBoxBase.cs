using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;

namespace Dalneza.FrontEnd.ClientStation.Controls.SearchBox
{
	/// <summary>
	/// Represents the user control with a search text box and a reset button
	/// </summary>
	public class SearchTextBoxBase : UserControl
	{
		#region Private Members
		private static readonly ImageList s_buttonImages = ClientStation.Resources.Icons;

		private readonly TextBox _searchBoxDesign;
		private readonly IconButton _resetTextButtonDesign;
		
		private string _cachedSearchText = String.Empty;
		private readonly IUIControlHelper _uiControlHelper = new UIControlHelper();

		private string _cueText = "";
		#endregion

		#region Ctor
		/// <summary>
		/// Initializes a new default copy of <see cref="SearchTextBoxBase"/>
		/// </summary>
		protected SearchTextBoxBase()
		{
			// Only in design mode does the base create its own text box and button; at run time a
			// derived class must override SearchText and ResetTextButton, or every access throws.
			if (DesignMode)
			{
				_searchBoxDesign = new TextBox();
				_resetTextButtonDesign = new IconButton();
			}
		}
		#endregion

	    #region Public Methods

	    /// <summary>
	    /// Call once, after the derived class has created its controls; a second call would
	    /// subscribe each handler twice.
	    /// </summary>
	    protected void SubscribeEvents()
	    {
            SearchText.KeyUp += SearchText_KeyUp;
            SearchText.TextChanged += SearchText_TextChanged;

            ResetTextButton.MouseDown += ClearTextButton_MouseDown;
            ResetTextButton.MouseEnter += ClearTextButton_MouseEnter;
            ResetTextButton.MouseLeave += ClearTextButton_MouseLeave;
            ResetTextButton.Click += ClearTextButton_Click;
	    }

	    protected void SetupButtons()
	    {
            ResetTextButton.ImageList = s_buttonImages;
	        ResetTextButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Magnifier);
            ResetTextButton.TabStop = false;
	    }

	    /// <summary>
		/// Gets or sets the search text.
		/// </summary>
		/// <value>The search text.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text
		{
			// Returns the cached value, not the text box content, so it stays empty while the text
			// box only shows cue text.
			get { return _cachedSearchText; }
			set { SetSearchString(value, true); }
		}

	    protected ImageList ButtonImages
	    {
            get { return s_buttonImages; }
	    }
		#endregion
		#region SearchTextBox Properties
		/// <summary>
		/// Gets the search text box. 
		/// </summary>
		/// <value>The search text box.</value>
		protected virtual TextBox SearchText
		{
			get
			{
				// Outside design mode this throws, so a derived control that does not override
				// this property fails on first use.
				if (DesignMode) return _searchBoxDesign;
				throw new NotImplementedException();
			}
		}
		/// <summary>
		/// Gets the text reset button. 
		/// </summary>
		/// <value>The text reset button.</value>
		internal virtual IconButton ResetTextButton
		{
			get
			{
				if (DesignMode) return _resetTextButtonDesign;
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// 	<c>true</c> if search text is set; otherwise <c>false</c>.
		/// </summary>
		private bool IsSearchTextSet
		{
			get { return !String.IsNullOrEmpty(Text); }
		}

        [Browsable(true),
        Category("Appearance"),
        DefaultValue(null),
        Localizable(true),
        Description("The cue text displayed inside the control when it do not have input focus")]
		public string CueText
		{
			get { return _cueText; }
			set
			{
				// Null is stored as an empty string, so the getter never returns null.
				_cueText = value ?? "";
				_uiControlHelper.SetCueText(SearchText, _cueText);
			}
		}

		#endregion
		#region Event Handlers
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Load"/> event.
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Skipped in the designer so the default icon set by SetupButtons stays in place.
			if (DesignMode) return;
			UpdateTextBoxView();
		}

		/// <summary>
		/// Sets the search text and raises the text changed event.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="updateTextBox">if set to <c>true</c> text box will be updated with new value.</param>
		protected virtual void SetSearchString(string text, bool updateTextBox)
		{
			// Null is treated as empty, so the cached text and the text box never hold null.
			text = text ?? string.Empty;

			_cachedSearchText = text;

			// Passing false when the change came from the text box itself avoids writing the same
			// text back into it.
			if (updateTextBox)
				SearchText.Text = Text;

			OnSearchTextChanged();
			UpdateTextBoxView();
		}

		private void OnSearchTextChanged()
		{
			OnTextChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Updates the text box view.
		/// </summary>
		private void UpdateTextBoxView()
		{
            // An empty search shows the magnifier and disables the button; any text shows the
            // reset icon and makes the button reachable by Tab.
            ResetTextButton.ImageIndex = ClientStation.Resources.GetIconIndex(String.IsNullOrEmpty(Text)
                ? OtherIcon.Magnifier
                : OtherIcon.Reset);
			ResetTextButton.TabStop = !String.IsNullOrEmpty(Text);
			ResetTextButton.Enabled = !String.IsNullOrEmpty(Text);

			SearchText.ForeColor = IsSearchTextSet ? Color.Black : Color.Gray;
		}

		private void SearchText_TextChanged(object sender, EventArgs e)
		{
			// Ignores changes made while the box has no focus, such as the write-back from
			// SetSearchString, so they are not handled twice.
			if (!SearchText.ContainsFocus) return;
			SetSearchString(SearchText.Text, false);
		}

		private void SearchText_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape && SearchText.ContainsFocus)
				ClearTextButton_Click(this, new EventArgs());
		}

		private void ClearTextButton_Click(object sender, EventArgs e)
		{
			// Focus returns to the text box even when there was nothing to clear.
			if (IsSearchTextSet) SetSearchString(string.Empty, true);
			SearchText.Focus();
		}

		private void ClearTextButton_MouseEnter(object sender, EventArgs e)
		{
            // The hover, press and leave icons only apply while there is text, so the magnifier is
            // never replaced.
            if (IsSearchTextSet) ResetTextButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ResetHover);
		}

		private void ClearTextButton_MouseLeave(object sender, EventArgs e)
		{
            if (IsSearchTextSet) ResetTextButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.Reset);
		}

		private void ClearTextButton_MouseDown(object sender, MouseEventArgs e)
		{
            if (IsSearchTextSet) ResetTextButton.ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ResetPress);
		}
		#endregion
	}
}
