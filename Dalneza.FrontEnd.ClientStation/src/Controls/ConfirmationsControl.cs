/*
 * A Windows Forms user control with two radio buttons lets the user pick a trade confirmation
 * either on the first and last fill only or on every fill. The choice is kept as an integer cloud
 * setting under one key. At construction and on each connection state change, the control asks the
 * cloud settings service to read that key when logged in. A CloudSettingsUpdated event carrying
 * the key enables the buttons and writes its value to both the radio button and
 * FirstAndLastFillConfirmationEnabled. User toggles flag pending changes, ApplyChanges saves only
 * a real difference, and save failures reported by the service are shown to the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Represents UI-Control for managing trade-confirmations
	/// </summary>
	public class ConfirmationsControl : UserControl
	{
		/// <summary>
		/// The same key is used for reading and saving; its Int value is 1 for first-and-last and 0
		/// for every fill, as SaveUserSetting writes it.
		/// </summary>
		private const string CloudSettingShowOnlyFirstAndLastConfirmationKey = "ShowOnlyFirstAndLastConf";

		/// <summary>
		/// Becomes true in OnLoad, so CheckedChanged raised before the control is loaded (for
		/// example while resources are applied) is ignored.
		/// </summary>
		private bool _loaded;
		private bool _isUpdate; //To indicate UI updating from cloud-settings update
		private bool _tradeConfirmationHasChanges;
		private readonly IConnection _connection;
		private readonly ICloudSettings _cloudSettings;
		private IContainer components;
		private HeaderLabel lblTradeConfirmationHeader;
		private RadioButton radioButtonConfirmationOnInitialAndFinal;
		private RadioButton radioButtonConfirmationForEveryFill;

		/// <summary>
		/// The value last taken as stored: set from a read result or an accepted save request, and
		/// compared with the radio button to detect unsaved changes.
		/// </summary>
		public bool FirstAndLastFillConfirmationEnabled { get; set; }
		public bool TradeConfirmationHasChanges
		{
			get { return _tradeConfirmationHasChanges; }
			// Every assignment raises TradeConfirmationChanged, even when the value stays the
			// same.
			private set
			{
				_tradeConfirmationHasChanges = value;
				TradeConfirmationChanged.SafeInvoke(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// If Services is null, both arguments become null, which the private constructor accepts
		/// only at design time.
		/// </summary>
		public ConfirmationsControl() : this(((IServiceProviderExt)ClientStation.Services)?.GetService<IConnection>(),
											 ((IServiceProviderExt)ClientStation.Services)?.GetService<ICloudSettings>()) { }
		private ConfirmationsControl(IConnection connection, ICloudSettings cloudSettings)
		{
			// Outside the designer both services are required; in design mode the control is built
			// without them and subscribes to nothing.
			if (connection == null && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				throw new ArgumentNullException("connection");
			}
			if (cloudSettings == null && LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				throw new ArgumentNullException("cloudSettings");
			}
			InitializeComponent();
			_connection = connection;
			if (_connection != null)
			{
				_connection.ConnectionStateChanged += Connection_ConnectionStateChanged;
			}
			_cloudSettings = cloudSettings;
			if (_cloudSettings != null)
			{
				_cloudSettings.CloudSettingsUpdated += CloudSettings_CloudSettingsUpdated;
				_cloudSettings.RequestSaveCloudSettingEnded += CloudSettings_RequestSaveCloudSettingEnded;
			}
			// The first read does nothing unless a standard login exists; later connection state
			// changes retry it.
			RequestData();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (_cloudSettings != null)
				{
					_cloudSettings.CloudSettingsUpdated -= CloudSettings_CloudSettingsUpdated;
					_cloudSettings.RequestSaveCloudSettingEnded -= CloudSettings_RequestSaveCloudSettingEnded;
				}
				if (_connection != null)
				{
					_connection.ConnectionStateChanged -= Connection_ConnectionStateChanged;
				}
			}

			base.Dispose(disposing);
		}
		private void RequestData()
		{
			// With no connection (designer) or no standard login nothing is requested; a result is
			// applied when CloudSettingsUpdated is raised with this key.
			if (_connection?.IsLoggedInStandard != true)
			{
				return;
			}
			_cloudSettings.RequestReadCloudSettings(new List<CloudSettingInfo>() { new CloudSettingInfo() { Key = CloudSettingShowOnlyFirstAndLastConfirmationKey, SettingType = CloudSettingType.Display } });
		}
		private void CloudSettings_RequestSaveCloudSettingEnded(object sender, RequestSaveCloudSettingFailedEventArgs e)
		{
			if (e != null)
			{
				CloudSettingErrorCode errorCode;
				// A code with no matching name ends in the default branch with the unknown-error
				// text.
				if (!Enum.TryParse(e.ErrorCode.ToString(), out errorCode))
				{
					errorCode = CloudSettingErrorCode.Unknown;
				}
				string errorMessage;
				switch (errorCode)
				{
					case CloudSettingErrorCode.UnspecifiedError:
						errorMessage = ClientStation.Strings.CloudSettingUnspecifiedError;
						break;
					case CloudSettingErrorCode.None:
						// None means success, so nothing is shown.
						return;
					case CloudSettingErrorCode.KeyDoesNotExists:
						errorMessage = ClientStation.Strings.CloudSettingKeyDoesNotExist;
						break;
					case CloudSettingErrorCode.SameValueAlreadyPersists:
						errorMessage = ClientStation.Strings.CloudSettingSameValueAlreadyPersists;
						break;
					default:
						errorMessage = ClientStation.Strings.CloudSettingUnknownError;
						break;
				}
				// The message is shown only when the event names the failing settings; otherwise
				// the error is dropped.
				if (e.CloudSettings.Count > 0)
				{
					string failedCloudSettings = string.Join(",", e.CloudSettings.ToList());
					UserMessage.Information(string.Format(ClientStation.Strings.SaveProblemReportForCloudSettings2, failedCloudSettings, errorMessage));
				}
			}
		}

		private void CloudSettings_CloudSettingsUpdated(object sender, CloudSettingsEventArgs e)
		{
			// Only non-empty, error-free updates are applied; other keys in the same batch are
			// skipped.
			if (e.CloudSettings != null && e.CloudSettings.Count > 0 && e.ErrorCode == (short)CloudSettingErrorCode.None)
			{
				EnableControls();
				// SetFirstAndLastConfirmationCheckBoxState sets the radio button before the stored
				// value, so CheckedChanged still sees the old value; this flag makes that handler
				// store false instead of marking a user change.
				_isUpdate = true;
				foreach (var setting in e.CloudSettings)
				{
					if (setting.Key == CloudSettingShowOnlyFirstAndLastConfirmationKey)
					{
						if (setting.DataType == CloudSettingDataType.Int)
						{
							// Any nonzero int counts as true: 0 selects every fill, 1 selects
							// first and last.
							var isFirstAndLastConfirmationEnabled = Convert.ToBoolean(setting.IntValue);
							SetFirstAndLastConfirmationCheckBoxState(isFirstAndLastConfirmationEnabled);
						}
						else
						{
							ClientStation.Log.Warn($"Failed to get value of {CloudSettingShowOnlyFirstAndLastConfirmationKey} UserSetting due to invalid data-type. ");
						}
					}
				}
				_isUpdate = false;
			}
		}
		private void Connection_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			// A disposed control sends no further read requests.
			if (IsDisposed)
			{
				return;
			}
			RequestData();
		}
		public event EventHandler TradeConfirmationChanged;
		/// <summary>
		/// Always returns true; whenever changes were pending the flag is cleared, raising
		/// TradeConfirmationChanged again, even if no save was sent.
		/// </summary>
		public bool ApplyChanges()
		{
			if (TradeConfirmationHasChanges)
			{
				//Save only when value is changed from what it already is
				if (FirstAndLastFillConfirmationEnabled != radioButtonConfirmationOnInitialAndFinal.Checked)
				{
					SaveUserSetting();
				}
				TradeConfirmationHasChanges = false;
			}
			return true;
		}

		/// <summary>
		/// Saves the changed value of OnlyFirstAndLastFillConfirmation to the cloud-setting
		/// </summary>
		private void SaveUserSetting()
		{
			//Get new value of OnlyFirstAndLastFillConfirmation from UI user selection
			var isFirstAndLastConfirmationEnabled = radioButtonConfirmationOnInitialAndFinal.Checked;
			var cloudSettingInfo = new CloudSettingInfo()
			{
				Key = CloudSettingShowOnlyFirstAndLastConfirmationKey,
				SettingType = CloudSettingType.Display,
				DataType = CloudSettingDataType.Int,
				IntValue = Convert.ToInt32(isFirstAndLastConfirmationEnabled)
			};
			// An accepted request updates the stored value at once; a rejected one (false) puts
			// the radio button back to the last stored value.
			if (_cloudSettings.RequestSaveCloudSettings(new List<CloudSettingInfo>() { cloudSettingInfo }))
			{
				FirstAndLastFillConfirmationEnabled = isFirstAndLastConfirmationEnabled;
			}
			else
			{
				// The reset raises CheckedChanged, but the button then equals the stored value, so
				// no change is flagged.
				SetFirstAndLastConfirmationCheckBoxState(FirstAndLastFillConfirmationEnabled);
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_loaded = true;
		}
		private void RadioButtonConfirmationOnInitialAndFinal_CheckedChanged(object sender, EventArgs e)
		{
			if (_loaded)
			{
				// Keeps the every-fill button the opposite of this one, also when Checked is set
				// from code.
				radioButtonConfirmationForEveryFill.Checked = !radioButtonConfirmationOnInitialAndFinal.Checked;
				//TradeConfirmationHasChanges should be false when the UI is updated from cloud-settings, to avoid a pointless save request
				TradeConfirmationHasChanges = (FirstAndLastFillConfirmationEnabled != radioButtonConfirmationOnInitialAndFinal.Checked) && !_isUpdate;
				//If user selects onInitial and onFinal as false, it implies showFirstAndLastFillConfirmation is false, and Confirmation is popped up after each fill
			}
		}
		private void SetFirstAndLastConfirmationCheckBoxState(bool firstAndLastConfirmationEnabled)
		{ 
			// In this chained assignment the radio button is set first and the property second,
			// which is why the update path needs _isUpdate.
			FirstAndLastFillConfirmationEnabled = radioButtonConfirmationOnInitialAndFinal.Checked = firstAndLastConfirmationEnabled;
		}

		/// <summary>
		/// Called when a valid read result arrives, so the buttons become usable only after the
		/// setting is known.
		/// </summary>
		private void EnableControls()
		{
			radioButtonConfirmationOnInitialAndFinal.Enabled = true;
			radioButtonConfirmationForEveryFill.Enabled = true;
		}

		/// <summary>
		/// Designer layout: every-fill starts checked, and only the first-and-last button has a
		/// CheckedChanged handler.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfirmationsControl));
			lblTradeConfirmationHeader = new HeaderLabel();
			radioButtonConfirmationOnInitialAndFinal = new RadioButton();
			radioButtonConfirmationForEveryFill = new RadioButton();
			SuspendLayout();
			// 
			// lblTradeConfirmationHeader
			// 
			resources.ApplyResources(lblTradeConfirmationHeader, "lblTradeConfirmationHeader");
			lblTradeConfirmationHeader.LineColor = SystemColors.Control;
			lblTradeConfirmationHeader.Name = "lblTradeConfirmationHeader";
			lblTradeConfirmationHeader.TabStop = false;
			// 
			// radioButtonConfirmationOnInitialAndFinal
			// 
			resources.ApplyResources(radioButtonConfirmationOnInitialAndFinal, "radioButtonConfirmationOnInitialAndFinal");
			radioButtonConfirmationOnInitialAndFinal.Name = "radioButtonConfirmationOnInitialAndFinal";
			radioButtonConfirmationOnInitialAndFinal.UseVisualStyleBackColor = true;
			radioButtonConfirmationOnInitialAndFinal.CheckedChanged += RadioButtonConfirmationOnInitialAndFinal_CheckedChanged;
			// 
			// radioButtonConfirmationForEveryFill
			// 
			resources.ApplyResources(radioButtonConfirmationForEveryFill, "radioButtonConfirmationForEveryFill");
			radioButtonConfirmationForEveryFill.Checked = true;
			radioButtonConfirmationForEveryFill.Name = "radioButtonConfirmationForEveryFill";
			radioButtonConfirmationForEveryFill.TabStop = true;
			radioButtonConfirmationForEveryFill.UseVisualStyleBackColor = true;
			// 
			// ConfirmationsControl
			// 
			AutoScaleMode = AutoScaleMode.Inherit;
			Controls.Add(radioButtonConfirmationForEveryFill);
			Controls.Add(radioButtonConfirmationOnInitialAndFinal);
			Controls.Add(lblTradeConfirmationHeader);
			Name = "ConfirmationsControl";
			resources.ApplyResources(this, "$this");
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
