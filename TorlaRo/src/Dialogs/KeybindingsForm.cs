using System;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
	/// <summary>
	/// Wrapper for the actual KeybindingConfigurator
	/// </summary>
	public partial class KeybindingsForm : ShellDialogBase
	{
		private IShell _shell;
		private bool _isLoading = true;
		private bool _hasChanged;
		private ISerializableKeyActionDictionary _originalActions;
		#region Private constructor
		private KeybindingsForm()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			//  Must set scaling manually because skin has no explicit font size & the
			//  .Net default is 8.25 which differs from the client station's default size
			//  of 8 pts.   Issue 1050 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

			Application.Idle += new EventHandler(Application_Idle);
		}
		#endregion

		#region Public constructor
		public KeybindingsForm(IShell shell) : this()
		{
			_shell = shell;
			this.keybindingConfigurator.BindingsChanged += new EventHandler<EventArgs>(keybindingConfigurator_BindingsChanged);
		}
		#endregion

		#region Private properties
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) 
					components.Dispose();
			    _shell = null;
         	}
			// Always unhooks, since Application.Idle is a static event and would otherwise keep
			// this form alive.
			Application.Idle -= new EventHandler(Application_Idle);
            if (_shell != null)
                _shell.RemoveHelpRequested(this);
			base.Dispose( disposing );
		}
		#endregion

		#region TradingDevice locking

		private void Application_Idle(object sender, EventArgs e)
		{
			// we disabled the UI elements here because it was difficult to consistently
			// enable/disable at the right moment elsewhere in the code since the status
			// needs to update in response to changes in multiple device states
			btnApply.Enabled = _hasChanged;
		}
		#endregion

		#region Event handlers
		#region Private event handlers

		private void keybindingConfigurator_SizeChanged(object sender, EventArgs e)
		{
			// when the user selects a keybinding that changes the size
			// of the control, change the dialog size to match it
			this.ClientSize = new System.Drawing.Size(ClientSize.Width, panelButtons.Height + keybindingConfigurator.Height);

			// make sure the control is repainted 
			this.Invalidate();
			this.Refresh();
			Application.DoEvents();
		}
		#endregion
		#endregion

		#region Public methods
		public void SetDialogLocation(System.Drawing.Point point)
		{
			// An empty point means no saved position, so the dialog is centred on its parent.
			if (!point.IsEmpty)
			{
				this.Location = point;
				this.StartPosition = FormStartPosition.Manual;
			}
			else
				this.StartPosition = FormStartPosition.CenterParent;
		}

		public void HandleTradingKey(TradingKey tradingKey)
		{
			keybindingConfigurator.HandleTradingKey(tradingKey);
		}

		public void HandleTradingKeyboardDisconnected()
		{
			keybindingConfigurator.HandleTradingKeyboardDisconnected();
		}
		#endregion

		#region Private methods

		private bool OverrideTradingEnabledState(bool enabled)
		{
			// Works from a deep copy of the snapshot taken at load or last Apply, so toggling the
			// trading keyboard never carries unsaved edits into the live handler. Returns whether
			// the handler accepted the new state.
			ISerializableKeyActionDictionary actions = _originalActions.DeepCopy();
			actions.TradingKeyboardEnabled = enabled;
			((Shell)_shell).KeyHandler.Actions = actions;

			return (((Shell)_shell).KeyHandler.Actions.TradingKeyboardEnabled == enabled);
		}
		#region Form Event Handlers
		private void Options_Load(object sender, EventArgs e)
		{
            Icon = ClientStation.Resources.GetApplicationIcon();
                        
            this.Cursor = Cursors.WaitCursor;

			// BindingsChanged raised while the configurator is being filled must not mark the
			// dialog as changed, so the flag stays set until loading is complete.
			_isLoading = true;
			LoadSettings();
			keybindingConfigurator.OverrideDelegate =
				new KeybindingConfigurator.OverrideTradingKeyboardEnabledDelegate(OverrideTradingEnabledState);
			_hasChanged = false;
			UpdateUIState();
			_isLoading = false;

			this.Cursor = Cursors.Default;
		}


		private void btnOK_Click(object sender, EventArgs e)
		{
			// Saving is refused while actions are unassigned; the user is taken to the first one
			// instead of closing.
			if(keybindingConfigurator.AreAllActionsSavedOrOKToDiscard())
			{
				SaveSettings();
				DialogResult = DialogResult.OK;
			}
			else
				keybindingConfigurator.MoveToFirstUnassignedAction();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// restore the original static dictionary state if the user cancels
			((Shell)_shell).KeyHandler.Actions = _originalActions;
			DialogResult = DialogResult.Cancel;
		}

		private void btnApply_Click(object sender, EventArgs e)
		{
			// Remember the selection before saving so it can be reselected after the action list
			// is refreshed.
			ModuleActionBase currentAction = keybindingConfigurator.SelectedAction;
			if (keybindingConfigurator.AreAllActionsSavedOrOKToDiscard())
			{
				keybindingConfigurator.ActionListBeginUpdate();
				SaveSettings();
				// The just-saved dictionary becomes the new restore point, so a later Cancel only
				// undoes changes made after this Apply.
				_originalActions = ((Shell)_shell).KeyHandler.Actions.DeepCopy();

				if (currentAction != null)
					keybindingConfigurator.SelectedAction = currentAction;
				keybindingConfigurator.ActionListEndUpdate();
			}
			else 
				keybindingConfigurator.MoveToFirstUnassignedAction();
			UpdateUIState();
		}
		#endregion

		#region Load/Save
		private void LoadSettings()
		{
			ISerializableKeyActionDictionary actions = ((Shell)_shell).KeyHandler.Actions;
			// Keep a deep copy, not the live reference, because the configurator edits the live
			// dictionary and Cancel must be able to put the earlier bindings back.
			_originalActions = actions.DeepCopy();
			keybindingConfigurator.LoadSettings(actions);
		}

		private void SaveSettings()
		{
			try
			{
				((Shell)_shell).KeyHandler.Actions = keybindingConfigurator.GetSettingsForSave();
				// Only cleared when the save succeeds, so Apply stays enabled after a failed save.
				_hasChanged = false;
			}
			catch(ClientStationException cse)
			{
				ClientStation.Log.Error("Keybindings.SaveSettings() - Failed.", cse);
				UserMessage.Error(cse);
			}
			catch(Exception exError)
			{
				// Critical exceptions are rethrown; all others are reported to the user and the
				// dialog stays open.
				if(Util.IsCriticalException(exError))
					throw;

				UserMessage.Error(ClientStation.Strings.ErrorFailedToSaveSettings, exError);
			}

			UpdateUIState();
		}
		#endregion

		private void UpdateUIState()
		{
		}

		private DialogResult CheckIfSettingsAreSaved()
		{
			// Check if settings are altered and ask for a save
			DialogResult saveAnswer = DialogResult.Yes;
			if (_hasChanged)
			{
				saveAnswer = UserMessage.AskQuestion(
					Strings.OptionsAskSave, true, true, null);

				// Only a Yes answer saves; No and Cancel are returned to the caller unchanged.
				if (saveAnswer == DialogResult.Yes) SaveSettings();
			}
			return saveAnswer;
		}

		private void keybindingConfigurator_BindingsChanged(object sender, EventArgs e)
		{
			if (!_isLoading)
			{
				_hasChanged = true;
				UpdateUIState();
			}
		}

		#endregion
	}
}
