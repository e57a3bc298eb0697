/*
 * Lets the user pick a forex cross from two currency combo boxes whose lists and selection are
 * owned by a ForexCrossSelectorController created in Initialize. Selections made before Initialize
 * are parked and replayed once the controller exists. Whenever the controller reports a new
 * selection, the control refreshes the drag icon, the read-only edit-mode text and the tooltips,
 * and raises InstrumentSelected unless the change came from SetSelectedInstrumentData. An
 * InstrumentStateController pushes alert and flash events that swap the drag icon. Dragging from
 * that icon carries the selected instrument's persist data. HeaderLabel draws a caption followed
 * by an etched horizontal line across the remaining width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	[DefaultEvent("InstrumentSelected")]
	public class ForexCrossSelector : UserControl, IInstrumentSelector
	{
		private static ResourceHandler Resources => ClientStation.Resources;
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		/// <summary>
		/// Default for InstrumentTypes; it must stay a constant so the DefaultValue attribute on
		/// that property can use it.
		/// </summary>
		private const InstrumentTypes DefaultInstrumentTypes = InstrumentTypes.ForexAll;

		/// <summary>
		/// Icon for the current selection; the alert handlers fall back to it when no alert icon is
		/// shown.
		/// </summary>
		private Image _dragBitmap;
		private InstrumentTypes _instrumentTypes;
		private bool _showDialogButton;
		private IInstrumentFilter _instrumentFilter;
		private Point _dragDropStartPoint;
		/// <summary>
		/// Set by a left press on the drag icon while an instrument is selected; it lets mouse
		/// moves test the drag threshold, and is cleared by mouse up or when a drag starts.
		/// </summary>
		private bool _mouseFootStepsBeingCounted;
		private string _toolTipAlertText;
		/// <summary>
		/// -1 means no alert; SetDragIcon(bool) only uses values above zero.
		/// </summary>
		private int _instrumentAlertIconIndex;
		private IInstrumentStateController _instrumentStateController;
		private IForexCrossSelectorController _controller;
		private ToolTip _toolTip;
		/// <summary>
		/// True only while SetSelectedInstrumentData runs, so selections pushed from outside do not
		/// raise InstrumentSelected.
		/// </summary>
		private bool _instrumentBeingSetByExternalCode;
		/// <summary>
		/// Latest selection requested before Initialize; each earlier request is overwritten.
		/// </summary>
		private InstrumentData _tmpInstrument;
		private IModuleLinkingGroup _moduleLinkingGroup;
		private string _highLightToolTip;

		[Category("ForexCross")]
		public event CancelEventHandler InstrumentSelected;

		public ForexCrossSelector()
		{
			// Runs before ShowDialogButton is set, because that setter touches btnInstrumentTree
			// and triggers a resize.
			InitializeComponent();

			_instrumentTypes = DefaultInstrumentTypes;
			_instrumentAlertIconIndex = -1;
			_dragDropStartPoint = Point.Empty;
			ShowDialogButton = true;
		}

		[Browsable(true)]
		[Category("Appearance"), DefaultValue(false)]
		public bool EditMode
		{
			// The design-mode text box's visibility is the only state; setting true hides the
			// combos, drag icon and browse button and shows the read-only text box, which is
			// docked to fill.
			get { return textBoxDesignMode.Visible; }
			protected set
			{
				textBoxDesignMode.Visible = value;
				cboPriceCurrency.Visible = !value;
				cboTradeCurrency.Visible = !value;
				picDragIcon.Visible = !value;
				btnInstrumentTree.Visible = _showDialogButton && !value;
			}
		}

		/// <summary>
		/// Only the two combos follow the control's font; the browse button and text box keep the
		/// fonts assigned in InitializeComponent.
		/// </summary>
		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				cboTradeCurrency.Font = value;
				cboPriceCurrency.Font = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InstrumentData SelectedInstrumentData
		{
			// Needs Initialize to have run, since _controller is null before that.
			get { return _controller.SelectedInstrument; }
		}

		[Browsable(true)]
		[Category("Data")]
		[DefaultValue(DefaultInstrumentTypes)]
		public InstrumentTypes InstrumentTypes
		{
			// The controller receives this value only inside Initialize; later changes reach just
			// the selection dialog and the fallback icon lookup.
			get { return _instrumentTypes; }
			set { _instrumentTypes = value; }
		}

		[Browsable(true), DefaultValue(null)]
		[Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get { return _toolTip; }
			set { _toolTip = value; }
		}

		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DefaultValue(true)]
		[Description("True if the button that launches the select Instrument Dialog is to be shown."), Category("ForexCross")]
		public bool ShowDialogButton
		{
			get { return _showDialogButton; }
			set
			{
				_showDialogButton = value;
				btnInstrumentTree.Visible = _showDialogButton && !EditMode;
				// Forces a relayout so the combos take up or give back the button's width.
				OnResize(EventArgs.Empty);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IInstrumentFilter Filter
		{
			get
			{
				// Lazily creates a pass-all filter; the same instance is handed to the controller
				// at Initialize and to the selection dialog.
				if (_instrumentFilter == null)
				{
					_instrumentFilter = new InstrumentFilterPassAll();
				}

				return _instrumentFilter;
			}
			set { _instrumentFilter = value; }
		}

		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool DisplayInstrumentIconAtBottom { get; set; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsInitialized
		{
			get;
			private set;
		}

		/// <summary>
		/// The state controller is built first because the selector controller takes it; the combos
		/// are bound only once the controller exists, and any parked selection is applied last. A
		/// null state provider is replaced by one that supplies no states, while null shell or
		/// handler throws.
		/// </summary>
		public void Initialize(IShell shell, IInstrumentStateProvider instrumentStateProvider, IInstrumentHandler instrumentHandler, ForexOptionStrategyTypes forexOptionStrategyType, bool shellEditMode)
		{
			if (shell == null)
			{
				throw new ArgumentNullException("shell");
			}

			if (instrumentStateProvider == null)
			{
				instrumentStateProvider = new NoInstrumentStateProvider(new ShellAccessor());
			}

			if (instrumentHandler == null)
			{
				throw new ArgumentNullException("instrumentHandler");
			}
			
			_instrumentStateController = new InstrumentStateController(instrumentStateProvider, shell);
			_instrumentStateController.OnInstrumentAlert += OnInstrumentAlert;
			_instrumentStateController.OnInstrumentAlertOver += OnInstrumentAlertOver;
			_instrumentStateController.OnInstrumentFlash += OnInstrumentFlash;

			_controller = new ForexCrossSelectorController(_instrumentStateController, instrumentHandler, Filter, InstrumentTypes, forexOptionStrategyType);
			cboTradeCurrency.DataSource = _controller.GetTradeBindingSource();
			cboTradeCurrency.DisplayMember = "Name";
			cboPriceCurrency.DataSource = _controller.GetPriceBindingSource();
			cboPriceCurrency.DisplayMember = "Name";
			_controller.InstrumentSelectionChanged += InstrumentSelectionChanged;

			EditMode = shellEditMode;
			IsInitialized = true;

			if (_tmpInstrument != null)
			{
				// Going through SetSelectedInstrumentData sets the external flag, so replaying the
				// parked selection does not raise InstrumentSelected.
				SetSelectedInstrumentData(_tmpInstrument);
				_tmpInstrument = null;
			}
		}

		public void SetSelectedInstrumentData(InstrumentData selection)
		{
			if (_controller == null)
			{
				_tmpInstrument = selection;
				return;
			}

			// The finally block resets the flag even if the controller throws, so later user
			// selections still raise the event.
			try
			{
				_instrumentBeingSetByExternalCode = true;
				InternalSetSelectedInstrumentData(selection);
			}
			finally
			{
				_instrumentBeingSetByExternalCode = false;
			}
		}

		/// <summary>
		/// Layout is suspended while the controller updates both combos, so the control lays out
		/// once rather than once per combo change. The dialog path calls this directly, without the
		/// external flag, so its selection does raise InstrumentSelected.
		/// </summary>
		private void InternalSetSelectedInstrumentData(InstrumentData selection)
		{
			SuspendLayout();
			_controller.SetSelectedInstrument(selection);
			ResumeLayout();
		}

		public void ShowSelector()
		{
			Cursor = Cursors.WaitCursor;

			// The dialog is seeded with the current filter, types and selection; only an OK result
			// is applied.
			using (InstrumentSelectionForm form = new InstrumentSelectionForm())
			{
				form.Filter = Filter;
				form.InstrumentTypes = _instrumentTypes;
				form.SelectedInstrumentData = SelectedInstrumentData;
				if (DialogResult.OK == form.ShowDialog(this))
				{
					InternalSetSelectedInstrumentData(form.SelectedInstrumentData);
				}
			}

			Cursor = Cursors.Default;
		}

		public void RefreshRecentlyTradedInstruments()
		{
			// Nothing to do.
		}

		[Browsable(false)]
		[DefaultValue(null)]
		public IModuleLinkingGroup ModuleLinkingGroup
		{
			get { return _moduleLinkingGroup; }
			// Assigning the same group again does nothing. Null gives a transparent highlight and
			// drops the linked-group tooltip line; otherwise the group colour and a formatted name
			// are used.
			set
			{
				if (_moduleLinkingGroup != value)
				{
					_moduleLinkingGroup = value;
					var color = _moduleLinkingGroup == null ? Color.Transparent : _moduleLinkingGroup.Color;

					cboPriceCurrency.HighLightColor = cboTradeCurrency.HighLightColor = color;

					HighLightToolTip = _moduleLinkingGroup != null ? String.Format(Strings.TooltipModuleLinked1, _moduleLinkingGroup.Name) : null;
				}
			}
		}

		[Browsable(false)]
		private string HighLightToolTip
		{
			get { return _highLightToolTip; }
			set
			{
				// Tooltips are rebuilt only when the text actually changes.
				if (_highLightToolTip != value)
				{
					_highLightToolTip = value;
					UpdateTooltips();
				}
			}
		}

		/// <summary>
		/// Event handlers are removed before the state controller is disposed. This runs whatever
		/// the disposing flag is. The selector controller is only unhooked and dropped, not
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_controller != null)
			{
				_controller.InstrumentSelectionChanged -= InstrumentSelectionChanged;
				_controller = null;
			}

			if (_instrumentStateController != null)
			{
				_instrumentStateController.OnInstrumentAlert -= OnInstrumentAlert;
				_instrumentStateController.OnInstrumentAlertOver -= OnInstrumentAlertOver;
				_instrumentStateController.OnInstrumentFlash -= OnInstrumentFlash;

				_instrumentStateController.Dispose();
				_instrumentStateController = null;
			}

			base.Dispose(disposing);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Skipped in the designer. The browse image is looked up in ItemSelector's assembly
			// under that type's namespace; a missing resource throws. ResetText removes the "..."
			// caption so only the image shows.
			if (!DesignMode)
			{
				Type t = typeof(ItemSelector);
				using (Stream strm = t.Assembly.GetManifestResourceStream(t, "BrowseButtonImage.png"))
				{
					if (strm == null)
					{
						throw new InvalidOperationException("Embedded resource BrowseButtonImage.png could not be found.");
					}

					btnInstrumentTree.ResetText();
					btnInstrumentTree.Image = Image.FromStream(strm);
				}

				cboTradeCurrency.BackColor = Resources.GetColor(ColorType.Instrument);
				cboPriceCurrency.BackColor = Resources.GetColor(ColorType.Instrument);
			}

			base.OnLoad(e);
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			// Guards against layout passes that run before InitializeComponent has assigned every
			// child.
			if (cboTradeCurrency != null && cboPriceCurrency != null && picDragIcon != null && btnInstrumentTree != null)
			{
				AlignHeight();

				// Example with Width 220, icon 16, button 21: width = 220 - 16 - 24 = 180, each
				// combo 87, price combo at 90, icon at 180, button at 199. Without the button,
				// width 204 gives combos of 99.
				int width = Width - picDragIcon.Width;
				width -= _showDialogButton ? btnInstrumentTree.Width + 3 : 0;

				cboTradeCurrency.Width = width / 2 - 3;
				cboTradeCurrency.Left = 0;

				cboPriceCurrency.Width = cboTradeCurrency.Width;
				cboPriceCurrency.Left = cboTradeCurrency.Width + 3;

				picDragIcon.Left = cboPriceCurrency.Left + cboPriceCurrency.Width + 3;

				if (DisplayInstrumentIconAtBottom)
				{
					picDragIcon.Top = Height - picDragIcon.Height;
				}
				else
				{
					picDragIcon.Top = 0;
				}

				btnInstrumentTree.Left = picDragIcon.Left + picDragIcon.Width + 3;
				// Bottom-aligns the button with the combo, one pixel up, but never above the top
				// edge; with both at height 31 this gives max(0, -1) = 0.
				btnInstrumentTree.Top = Math.Max(0, cboTradeCurrency.Height - btnInstrumentTree.Height - 1);
				btnInstrumentTree.Visible = _showDialogButton && !EditMode;
			}
		}

		private void OnInstrumentAlert(object sender, InstrumentAlertArgs e)
		{
			// Stores the text and index so UpdateTooltips can append the alert and
			// SetDragIcon(true) can show the alert image.
			_toolTipAlertText = e.AlertText;
			_instrumentAlertIconIndex = e.AlertIconIndex;
			SetDragIcon(true);
			UpdateTooltips();
		}

		private void OnInstrumentAlertOver(object sender, EventArgs e)
		{
			// Resetting the index makes SetDragIcon fall back to _dragBitmap, including on later
			// flash events.
			_instrumentAlertIconIndex = -1;
			SetDragIcon(false);
		}

		private void OnInstrumentFlash(object sender, InstrumentFlashArgs e)
		{
			SetDragIcon(e.ShowAlertIcon);
		}

		/// <summary>
		/// With no selection, the generic icon for InstrumentTypes is used. Indexes of zero or
		/// below, zero included, fall back to the dummy icon.
		/// </summary>
		private void InstrumentSelectionChanged(object sender, EventArgs e)
		{
			int iconIndex;
			if (_controller.SelectedInstrument != null)
			{
				iconIndex = UIHelper.GetInstrumentIconIndex(_controller.SelectedInstrument);
			}
			else
			{
				int instrumentIconID = Resources.GetIconIndex(UIHelper.GetInstrumentIconId(InstrumentTypes, InstrumentSubTypes.Undefined, ContractIconType.Symbol));
				iconIndex = instrumentIconID;
			}

			if (iconIndex > 0)
			{
				_dragBitmap = Resources.Icons.Images[iconIndex];
			}
			else
			{
				_dragBitmap = UIHelper.DummyIcon();
			}

			SetDragIcon(_dragBitmap);

			UpdateTextBoxDesignMode();
			UpdateTooltips();

			if (!_instrumentBeingSetByExternalCode)
			{
				InvokeInstrumentSelected();
			}
		}

		private void CboTradeCurrencyMouseDown(object sender, MouseEventArgs e)
		{
			cboTradeCurrency.Focus();
		}

		private void CboCurrencyResize(object sender, EventArgs e)
		{
			AlignHeight();
		}
		
		/// <summary>
		/// Height is the largest of the combo's preferred height, its actual height and the button
		/// height; this is called from both OnLayout and combo resizes.
		/// </summary>
		private void AlignHeight()
		{
			Height = Math.Max(Math.Max(cboTradeCurrency.PreferredHeight, cboTradeCurrency.Height), btnInstrumentTree.Height);
		}

		private void CboPriceCurrencyMouseDown(object sender, MouseEventArgs e)
		{
			cboPriceCurrency.Focus();
		}

		private void PicDragIconDoubleClick(object sender, EventArgs e)
		{
			// Hands the current selection to the state controller's action.
			_instrumentStateController.DoAction(SelectedInstrumentData);
		}

		private void PicDragIconMouseDown(object sender, MouseEventArgs e)
		{
			// Takes focus from the combos even when no drag is armed.
			Focus();

			if (e.Button == MouseButtons.Left && _controller.SelectedInstrument != null)
			{
				_dragDropStartPoint = e.Location;
				_mouseFootStepsBeingCounted = true;
			}
		}

		/// <summary>
		/// Moving further than the system drag size on either axis starts one drag per press. For
		/// example, with a drag height of 4, a press at (5,5) and a move to (5,10) gives yAbs 5 and
		/// starts the drag.
		/// </summary>
		private void PicDragIconMouseMove(object sender, MouseEventArgs e)
		{
			if (_mouseFootStepsBeingCounted)
			{
				int xAbs = Math.Abs(_dragDropStartPoint.X - e.Location.X);
				int yAbs = Math.Abs(_dragDropStartPoint.Y - e.Location.Y);

				if ((xAbs > SystemInformation.DragSize.Width) || (yAbs > SystemInformation.DragSize.Height))
				{
					_mouseFootStepsBeingCounted = false;
					OnBeforeDragAndDrop();
				}
			}
		}

		private void PicDragIconMouseUp(object sender, MouseEventArgs e)
		{
			_mouseFootStepsBeingCounted = false;
		}

		[Category("ForexCross")]
		[Description("Occurs when a drag and drop operation is started from the drag icon.")]
		public event EventHandler<BeforeDragAndDropEventArgs> BeforeDragAndDrop;

		private void BtnInstrumentTreeClick(object sender, EventArgs e)
		{
			ShowSelector();
		}

		/// <summary>
		/// Does nothing without a tooltip provider or in the designer. The description is used only
		/// for a valid instrument, whose symbol comes from casting the selection to Instrument. The
		/// description and the linked-group line are joined by a newline when both exist, and
		/// either one is used alone otherwise.
		/// </summary>
		private void UpdateTooltips()
		{
			if (_toolTip != null && !DesignMode)
			{
				string symbol, tooltipText;

				if (_controller != null && _controller.SelectedInstrument != null && _controller.SelectedInstrument.IsValid)
				{
					tooltipText = _controller.SelectedInstrument.Description;
					symbol = ((Instrument)_controller.SelectedInstrument).Symbol;
				}
				else
				{
					tooltipText = String.Empty;
					symbol = String.Empty;
				}

				if (String.IsNullOrEmpty(tooltipText) && String.IsNullOrEmpty(HighLightToolTip))
				{
					tooltipText = String.Empty;
				}
				else if (String.IsNullOrEmpty(tooltipText))
				{
					tooltipText = HighLightToolTip;
				}
				else if (!String.IsNullOrEmpty(HighLightToolTip))
				{
					tooltipText += Environment.NewLine + HighLightToolTip;
				}

				UIHelper.SetToolTip(_toolTip, this, tooltipText);
				UIHelper.SetToolTip(_toolTip, cboTradeCurrency, tooltipText);
				UIHelper.SetToolTip(_toolTip, cboPriceCurrency, tooltipText);

				// The drag icon gets a symbol-based hint plus any alert text; with no symbol, its
				// tooltip is cleared.
				if (symbol.Length > 0)
				{
					string toolTipText = string.Format(Strings.TooltipDragStartIcon1, symbol);
					if (!String.IsNullOrEmpty(_toolTipAlertText))
					{
						toolTipText += Environment.NewLine + _toolTipAlertText;
					}
					UIHelper.SetToolTip(_toolTip, picDragIcon, toolTipText);
				}
				else
				{
					UIHelper.SetToolTip(_toolTip, picDragIcon, "");
				}

				UIHelper.SetToolTip(_toolTip, btnInstrumentTree, Strings.TooltipBrowseForInstrument);
			}
		}

		private void UpdateTextBoxDesignMode()
		{
			// A null selection leaves the previous text in place.
			if (_controller.SelectedInstrument == null)
			{
				return;
			}

			textBoxDesignMode.Text = UIHelper.GetInstrumentDisplayText(_controller.SelectedInstrument);
		}

		private void SetDragIcon(Image image)
		{
			picDragIcon.Image = image;
		}

		private void SetDragIcon(bool setAlertIcon)
		{
			Image image;

			// An alert image is shown only when requested and the stored index is above zero;
			// otherwise the selection icon is restored.
			if (setAlertIcon && _instrumentAlertIconIndex > 0)
			{
				image = Resources.Icons.Images[_instrumentAlertIconIndex];
			}
			else
			{
				image = _dragBitmap;
			}

			SetDragIcon(image);
		}

		/// <summary>
		/// Handlers receive the empty data object first and may add their own formats. The
		/// instrument's persist data is then added, and a copy-or-move drag is run only if a
		/// selection still exists.
		/// </summary>
		private void OnBeforeDragAndDrop()
		{
			EventHandler<BeforeDragAndDropEventArgs> invocationList = BeforeDragAndDrop;

			IDataObject dataObject = new DataObject();
			BeforeDragAndDropEventArgs args = new BeforeDragAndDropEventArgs(dataObject);
			invocationList.SafeInvoke(this, args);

			if (_controller.SelectedInstrument != null)
			{
				DragAssist dragAssist = new DragAssist();
				dragAssist.Add(_controller.SelectedInstrument.GetPersistData());
				dragAssist.PrepareDataObject(dataObject);
				dragAssist.DoDragDrop(this, DragDropEffects.Copy | DragDropEffects.Move, dataObject);
			}
		}

		private void InvokeInstrumentSelected()
		{
			// A fresh CancelEventArgs is created for each raise.
			InstrumentSelected?.Invoke(this, new CancelEventArgs());
		}

		#region " Component Designer generated code "

		private System.Windows.Forms.PictureBox picDragIcon;
		private ComboBoxWithHighLight cboTradeCurrency;
		private System.Windows.Forms.TextBox textBoxDesignMode;
		private System.Windows.Forms.Button btnInstrumentTree;
		private ComboBoxWithHighLight cboPriceCurrency;

		/// <summary>
		/// Positions and sizes set here are only initial values; OnLayout recomputes them on every
		/// layout pass.
		/// </summary>
		private void InitializeComponent()
		{
			this.cboTradeCurrency = new ComboBoxWithHighLight();
			this.cboPriceCurrency = new ComboBoxWithHighLight();
			this.picDragIcon = new System.Windows.Forms.PictureBox();
			this.btnInstrumentTree = new System.Windows.Forms.Button();
			this.textBoxDesignMode = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.picDragIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// cboTradeCurrency
			// 
			this.cboTradeCurrency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTradeCurrency.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.cboTradeCurrency.Location = new System.Drawing.Point(0, 0);
			this.cboTradeCurrency.Name = "cboTradeCurrency";
			this.cboTradeCurrency.Size = new System.Drawing.Size(80, 31);
			this.cboTradeCurrency.TabIndex = 0;
			this.cboTradeCurrency.MouseDown += CboTradeCurrencyMouseDown;
			this.cboTradeCurrency.Resize += CboCurrencyResize;
			// 
			// cboPriceCurrency
			// 
			this.cboPriceCurrency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboPriceCurrency.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.cboPriceCurrency.Location = new System.Drawing.Point(88, 0);
			this.cboPriceCurrency.Name = "cboPriceCurrency";
			this.cboPriceCurrency.Size = new System.Drawing.Size(80, 31);
			this.cboPriceCurrency.TabIndex = 1;
			this.cboPriceCurrency.MouseDown += CboPriceCurrencyMouseDown;
			this.cboPriceCurrency.Resize += CboCurrencyResize;
			// 
			// picDragIcon
			// 
			this.picDragIcon.Location = new System.Drawing.Point(172, 0);
			this.picDragIcon.Name = "picDragIcon";
			this.picDragIcon.Size = new System.Drawing.Size(16, 16);
			this.picDragIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picDragIcon.TabIndex = 2;
			this.picDragIcon.TabStop = false;
			this.picDragIcon.DoubleClick += PicDragIconDoubleClick;
			this.picDragIcon.MouseDown += PicDragIconMouseDown;
			this.picDragIcon.MouseMove += PicDragIconMouseMove;
			this.picDragIcon.MouseUp += PicDragIconMouseUp;
			// 
			// btnInstrumentTree
			// 
			this.btnInstrumentTree.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnInstrumentTree.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnInstrumentTree.Location = new System.Drawing.Point(196, 0);
			this.btnInstrumentTree.Name = "btnInstrumentTree";
			this.btnInstrumentTree.Size = new System.Drawing.Size(21, 31);
			this.btnInstrumentTree.TabIndex = 3;
			this.btnInstrumentTree.Text = "...";
			this.btnInstrumentTree.Click += BtnInstrumentTreeClick;
			//
			// textBoxDesignMode
			//
			this.textBoxDesignMode.BackColor = System.Drawing.Color.WhiteSmoke;
			this.textBoxDesignMode.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBoxDesignMode.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxDesignMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxDesignMode.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.textBoxDesignMode.Location = new System.Drawing.Point(0, 0);
			this.textBoxDesignMode.Multiline = true;
			this.textBoxDesignMode.Name = "textBoxDesignMode";
			this.textBoxDesignMode.ReadOnly = true;
			this.textBoxDesignMode.Size = new System.Drawing.Size(220, 31);
			this.textBoxDesignMode.TabIndex = 0;
			this.textBoxDesignMode.Visible = false;
			// 
			// ForexCrossSelector
			// 
			this.Controls.Add(this.btnInstrumentTree);
			this.Controls.Add(this.picDragIcon);
			this.Controls.Add(this.cboPriceCurrency);
			this.Controls.Add(this.cboTradeCurrency);
			this.Controls.Add(this.textBoxDesignMode);
			this.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ForexCrossSelector";
			this.Size = new System.Drawing.Size(220, 31);
			((System.ComponentModel.ISupportInitialize)(this.picDragIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region IInstrumentSelector

		/// <summary>
		/// Maps the interface's Enabled onto the control's own Enabled.
		/// </summary>
		bool IInstrumentSelector.Enabled
		{
			get { return this.Enabled; }
			set { this.Enabled = value; }
		}

		#endregion IInstrumentSelector
	}

	/// <summary>
	/// Paints its text at the padded leading edge and a two-tone line at mid text height across the
	/// remaining width; it repaints on resize and when LineColor changes.
	/// </summary>
	public class HeaderLabel : Control
	{
		private Color _lineColor = SystemColors.Control;

		public HeaderLabel()
		{
			AutoSize = true;
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		/// <summary>
		/// The colour of the line
		/// </summary>
		[Category("Appearance")]
		[Description("The colour of the line")]
		[DefaultValue(typeof(Color), "SystemColors.Control")]
		public Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				_lineColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The size comes from measuring Text in Font alone; proposedSize and Padding are ignored.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			using (Graphics graphics = Graphics.FromHwnd(Handle))
			{
				return TextRenderer.MeasureText(Text, Font);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);
			Graphics g = pevent.Graphics;
			Size textSize = TextRenderer.MeasureText(Text, Font);

			using (Pen penForeground = new Pen(ForeColor))
			{
				int x = CalcXTextPosition(textSize);
				TextRenderer.DrawText(g, Text, Font, new Point(x, Padding.Top), ForeColor);
			}

			using (Pen penDark = new Pen(ControlPaint.Dark(LineColor, 0f)))
			using (Pen penLight = new Pen(ControlPaint.Light(LineColor, 1f)))
			{
				int x1, x2;
				CalcXLinePositions(textSize, out x1, out x2);

				// The line is drawn only when space remains after the text; the dark stroke with a
				// light stroke one pixel below gives an etched look.
				if (x2 > x1)
				{
					int y = textSize.Height / 2 + Padding.Top;
					g.DrawLine(penDark, x1, y, x2, y);
					g.DrawLine(penLight, x1, y + 1, x2, y + 1);
				}
			}
		}

		private int CalcXTextPosition(Size textSize)
		{
			// Right-to-left places the text flush against the right padding.
			if (RightToLeft == RightToLeft.Yes)
			{
				return Width - textSize.Width - Padding.Right;
			}
			else
			{
				return Padding.Left;
			}
		}

		/// <summary>
		/// Example with Width 200, text width 80 and padding 2 on each side: left-to-right gives x1
		/// = 82 and x2 = 198; right-to-left gives x1 = 2 and x2 = 118.
		/// </summary>
		private void CalcXLinePositions(Size size, out int x1, out int x2)
		{
			if (RightToLeft == RightToLeft.Yes)
			{
				x1 = 0;
				x2 = Width - size.Width;
			}
			else
			{
				x1 = size.Width;
				x2 = Width;
			}

			x1 = x1 + Padding.Left;
			x2 = x2 - Padding.Right;
		}
	}
}
