/*
 * Shows a read-only drop-down list of instrument types and owner-draws each row as an icon
 * followed by a label. Callers fill Items with InstrumentItem objects, and OnDrawItem casts each
 * row to that type. It looks up the row's trade icon through UIHelper and the resource image list.
 * It builds the label from the type or its category, and adds a direct market access suffix when
 * the item's sub type asks for one. InstrumentItem also has a settable Tag, so callers can attach
 * their own per-row data.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls
{
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.Mits2.Communication.Enums;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class InstrumentTypeComboBox : ComboBox
    {
        /// <summary>
        /// Vertical offset of the label below the row's top edge, so the text sits lower than the
        /// icon drawn at the top.
        /// </summary>
        private const int TopMargin = 2;

        private IContainer components;

        public InstrumentTypeComboBox()
        {
            // Windows Forms calls OnDrawItem only when owner drawing is on; the list style stops
            // the user typing free text.
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
            InitializeComponent();
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            // Index is -1 when there is no item to draw, for example an empty selection box; then
            // only the background and focus rectangle are painted.
            if (e.Index != -1 && e.Index < Items.Count)
            {
                // A new font at the smaller client font size is created and disposed on every
                // draw; it keeps the rest of the current font's settings.
                using (Font sectionFont = new Font(e.Font.Name, UIHelper.GetFontSize(ClientStationFontSize.Smaller),
                                                   e.Font.Style, GraphicsUnit.Point, e.Font.GdiCharSet, e.Font.GdiVerticalFont))
                {
                    using (SolidBrush textBrush = new SolidBrush(e.ForeColor))
                    {
                        InstrumentItem item = (InstrumentItem)Items[e.Index];
                        int iconId = UIHelper.GetInstrumentIconId(item.InstrumentType, InstrumentSubTypes.None, ContractIconType.Trade);
                        int imageIndex = ClientStation.Resources.GetIconIndex(iconId);
                        Image image = ClientStation.Resources.Icons.Images[imageIndex];
                        e.Graphics.DrawImage(image, e.Bounds.Left, e.Bounds.Top);

                        string text;
                        if (item.UseCategoryText)
                        {
                            InstrumentCategory category = InstrumentData.GetInstrumentCategory(item.InstrumentType);
                            text = StringHelper.GetString(category);
                        }
                        else
                        {
                            text = StringHelper.GetString(item.InstrumentType);
                        }

                        if (item.TradeSubType == TradeSubTypes.DirectMarketAccess)
                        {
                            text = text + " " + ClientStation.Strings.DirectMarketAccessMode;
                        }

                        // The label starts just after the icon's width, so it never overlaps the
                        // icon drawn at the row's left edge.
                        e.Graphics.DrawString(text, sectionFont, textBrush, e.Bounds.Left + image.Width, e.Bounds.Top + TopMargin);
                    }
                }
            }

            base.OnDrawItem(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        public class InstrumentItem
        {
            public InstrumentItem(InstrumentTypes instrumentType, TradeSubTypes tradeSubType, bool useCategoryText)
            {
                InstrumentType = instrumentType;
                UseCategoryText = useCategoryText;
                TradeSubType = tradeSubType;
            }

            public InstrumentTypes InstrumentType { get; private set; }
            public TradeSubTypes TradeSubType { get; private set; }
            public bool UseCategoryText { get; private set; }
            public object Tag { get; set; }
        }
    }
}
