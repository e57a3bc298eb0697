using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Extender that gives controls a BackColorType: the control's back colour is then taken from
    /// the colour the resources hold for that type.
    /// </summary>
    [ProvideProperty("BackColorType", typeof(Control))]
    public class ColorProvider : Component, IExtenderProvider
    {
        private readonly Dictionary<Control, ColorType> _backColorTypes = new Dictionary<Control, ColorType>();

        public ColorProvider()
        {
        }

        /// <summary>
        /// Some forms pass their components container before creating it; the provider then
        /// belongs to no container.
        /// </summary>
        public ColorProvider(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public bool CanExtend(object extendee)
        {
            return extendee is Control;
        }

        [DefaultValue(ColorType.None)]
        public ColorType GetBackColorType(Control control)
        {
            ColorType colorType;
            return _backColorTypes.TryGetValue(control, out colorType) ? colorType : ColorType.None;
        }

        /// <summary>
        /// None leaves the control's back colour as it is. The colour is applied at once when the
        /// resources are loaded (not in the designer).
        /// </summary>
        public void SetBackColorType(Control control, ColorType colorType)
        {
            if (colorType == ColorType.None)
            {
                _backColorTypes.Remove(control);
                return;
            }

            _backColorTypes[control] = colorType;
            if (ClientStation.Resources != null)
            {
                control.BackColor = ClientStation.Resources.GetColor(colorType);
            }
        }
    }
}
