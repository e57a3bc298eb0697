/*
 * Shows one piece of text either as a plain label or as a checkbox. It does this with two child
 * controls that both fill the area and share the same text. SetControl makes only the control for
 * the current Mode visible, and copies the stored checked state into the checkbox. User clicks
 * flow from the inner checkbox's event into _checked and then out through CheckedChanged. Setting
 * Checked in code updates the checkbox without raising that event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Components
{
  public class CheckLabel : UserControl
  {
    public enum CheckLabelMode
    {
      Label,
      CheckBox
    }

    public event EventHandler CheckedChanged;

    private CheckLabelMode _mode = CheckLabelMode.Label;
    private string _text = "";
    private bool _checked = false;

    private Label _labelControl = new Label();
    private CheckBox _checkBoxControl = new CheckBox();
    /// <summary>
    /// Set while Checked is written from code. The inner checkbox's change event fires during that
    /// write and must be ignored, so no CheckedChanged is raised for programmatic changes.
    /// </summary>
    private bool _initialising;

    public CheckLabel()
    {
      _labelControl.TextAlign = ContentAlignment.MiddleLeft;
      _checkBoxControl.TextAlign = ContentAlignment.MiddleLeft;
      _checkBoxControl.CheckedChanged += CheckBox_CheckedChanged;

      _labelControl.AutoSize = false;
      _labelControl.Dock = DockStyle.Fill;
      _checkBoxControl.AutoSize = false;
      _checkBoxControl.Dock = DockStyle.Fill;

      Controls.Add(_labelControl);
      Controls.Add(_checkBoxControl);

      // Applies the default Label mode, so that only one child is visible from the start.
      SetControl();
    }

    [DefaultValue(CheckLabelMode.Label),
    Category("Appearance"),
    Description("Determines whether the control is displayed as a label or as a checkbox.")]
    public CheckLabelMode Mode
    {
      get
      {
        return _mode;
      }
      set
      {
        if (_mode != value)
        {
          _mode = value;
          SetControl();
        }
      }
    }

    [DefaultValue(""),
      Category("Appearance"),
      Description("The text of the label or checkbox."),
      Localizable(true)]
    public string LabelText
    {
      get { return _text; }
      set
      {
        if (_text == value)
        {
          return;
        }

        _text = value;
        _labelControl.Text = _text;
        _checkBoxControl.Text = _text;
      }
    }

    [DefaultValue(false),
    Category("Appearance"),
    Description("Determines whether the checkbox is checked.")]
    public bool Checked
    {
      get
      {
        // In Label mode the control reports true whatever _checked holds; _checked is kept for a
        // later switch to CheckBox mode.
        switch (_mode)
        {
          case CheckLabelMode.Label:
            return true;
          case CheckLabelMode.CheckBox:
            return _checked;
          default:
            return false;
        }
      }
      set
      {
        if (_checked != value)
        {
          // A write that arrives while an update is already in progress is dropped.
          if (_initialising)
          {
            return;
          }

          _initialising = true;
          _checked = value;
          // Writing the checkbox, even while it is hidden in Label mode, triggers
          // CheckBox_CheckedChanged, which returns early because _initialising is set.
          _checkBoxControl.Checked = _checked;
          _initialising = false;
        }
      }
    }

    protected void OnCheckedChanged()
    {
      CheckedChanged.SafeInvoke(this, new EventArgs());
    }

    private void SetControl()
    {
      switch (_mode)
      {
        case CheckLabelMode.Label:
          _labelControl.Visible = true;
          _checkBoxControl.Visible = false;
          // A label takes no input, so it is left out of the tab order; checkbox mode makes the
          // control a tab stop.
          TabStop = false;
          break;
        case CheckLabelMode.CheckBox:
          _checkBoxControl.Visible = true;
          _labelControl.Visible = false;
          // Brings the checkbox in line with any Checked value stored while the control was in
          // Label mode.
          _checkBoxControl.Checked = _checked;
          TabStop = true;
          break;
      }
    }

    private void CheckBox_CheckedChanged(object sender, EventArgs e)
    {
      if (_initialising)
      {
        return;
      }

      // Raises the event only when the user actually changed the state; _checked stays the single
      // stored value.
      if (_checked != _checkBoxControl.Checked)
      {
        _checked = _checkBoxControl.Checked;
        OnCheckedChanged();
      }
    }

    protected override bool ProcessMnemonic(char charCode)
    {
      // When the text's mnemonic key is pressed, focus moves to the next sibling in the parent's
      // control collection, or to the previous one when this is last. The key is consumed even
      // when no sibling exists, for example when this is the parent's only child.
      if (IsMnemonic(charCode, _text) && Parent != null)
      {
        int currentControlIndex = Parent.Controls.IndexOf(this);

        if (currentControlIndex + 1 < Parent.Controls.Count)
        {
          Parent.Controls[currentControlIndex + 1].Focus();
        }
        else if (currentControlIndex != 0)
        {
          Parent.Controls[currentControlIndex - 1].Focus();
        }

        return true;
      }

      return base.ProcessMnemonic(charCode);
    }
  }
}
