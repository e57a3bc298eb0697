using System;

namespace Dalneza.FrontEnd.ClientStation.Controls {
  /// <summary>
  /// Combo item with formatted display string and corresponding double data.
  /// </summary>
  class SpeedAmountComboItem {
    /// <summary>
    /// Property names for ComboBox data binding (DisplayMember/ValueMember style); they must match
    /// the property names below, so renaming Display or DoubleData breaks binding.
    /// </summary>
    public const string DisplayPropertyName = "Display";
    public const string DoubleDataPropertyName = "DoubleData";


    public enum DataType {
      AmountData,
      NetPositionAmount,
      ToCoverAmount,
      EditAmount
    }

    public DataType CurrentDataType { get; private set; }

    /// <summary>
    /// Combo item for amount editbox
    /// </summary>
    public SpeedAmountComboItem(string display) {
      if (display == null) {
        throw new ArgumentNullException("display");
      }
      Display = display;
      // Typed text goes to the amount box as entered; DoubleData stays 0 because no number is
      // parsed here.
      StringData = display;
      CurrentDataType = DataType.EditAmount;
    }

    /// <summary>
    /// Combo item for "calculate toCover"
    /// </summary>
    public SpeedAmountComboItem(string display, double data, DataType type) {
      if (display == null) {
        throw new ArgumentNullException("display");
      }
      // Only NetPositionAmount and ToCoverAmount wrap the text in a resource label; other types
      // show it unchanged.
      if (type == DataType.NetPositionAmount) {
        Display = string.Format(ClientStation.Strings.NetPositionLabel1, display);
      } else if (type == DataType.ToCoverAmount) {
        Display = string.Format(ClientStation.Strings.ToCoverLabel1, display);
      } else {
        Display = display;
      }
      DoubleData = data;
      // The amount box gets the number reformatted, while Display keeps the caller's text inside
      // the label.
      StringData = Formatting.FormatAmount(data,false,null);
      CurrentDataType = type;
    }

    /// <summary>
    /// String displayed in ComboBox combo
    /// </summary>
    public string Display { get; private set; }
    /// <summary>
    /// USed to set theAmpunt in amount editbox
    /// </summary>
    public string StringData { get; private set; }
    public double DoubleData { get; private set; }

    /// <summary>
    /// The ComboBox shows this text when no display member is set.
    /// </summary>
    public override string ToString() {
      return Display;
    }
  }
}
