using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
    /// <summary>
    /// Implements IBrandingModel interface. Holds data for the branding section in the ribbon.
    /// Providers its necessary implementation for DataBind and OnPropertyChanged.
    /// </summary>
    public class MenuBrandingModel : DisposableNotifyPropertyChangedBase, IBrandingModel
    {
        #region IBrandingModel implementation

        /// <summary>
        /// Left most logo shown on menu bar. Getter / setter.
        /// </summary>
        public Image LogoOne { get { return _logoOne; } set { UpdateProperty(BrandingModelProperties.PropLogoOne, ref _logoOne, value); } }
        /// <summary>
        /// Each setter raises a change notification through UpdateProperty so the bound ribbon
        /// redraws.
        /// </summary>
        private Image _logoOne;

        /// <summary>
        /// Second logo. Getter / setter.
        /// </summary>
        public Image LogoTwo { get { return _logoTwo; } set { UpdateProperty(BrandingModelProperties.PropLogoTwo, ref _logoTwo, value); } }
        private Image _logoTwo;

        /// <summary>
        /// Third logo, client. Getter / setter.
        /// </summary>
        public Image LogoThree { get { return _logoThree; } set { UpdateProperty(BrandingModelProperties.PropLogoThree, ref _logoThree, value); } }
        private Image _logoThree;

        #endregion
    }
}
