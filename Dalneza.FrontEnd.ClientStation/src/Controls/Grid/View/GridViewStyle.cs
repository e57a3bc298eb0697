namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Dalneza.FrontEnd.Utils;

    /// <summary>
    /// Style common to different GridView structures are stored in this base class.
    /// </summary>
    public abstract class GridViewStyle : NotifyPropertyChangedBase, ICloneable
    {
        /// <summary>
        /// Default height of a row.
        /// </summary>
        public const int DefaultRowHeight = 20;

        /// <summary>
        /// Contains default values for all style properties.
        /// </summary>
        private static readonly Dictionary<StyleProperty, object> s_defaultProperties;

        /// <summary>
        /// The name of a style proeprty.
        /// </summary>
        private static readonly Dictionary<StyleProperty, string> s_stylePropertyStrings;

        /// <summary>
        /// All possible style properties.
        /// </summary>
        private static readonly StyleProperty[] s_allProperties;

        /// <summary>
        /// Specifies the style properties used by the grid view.
        /// </summary>
        internal enum StyleProperty
        {
            /// <summary>
            /// Property specifying the background colour for the object.
            /// </summary>
            BackColor = 0,

            /// <summary>
            /// Property specifying the text colour for the object.
            /// </summary>
            ForeColor,

            /// <summary>
            /// Property containing text alignment for the object.
            /// </summary>
            Alignment,

            /// <summary>
            /// Property containing the font used to when displaying text.
            /// </summary>
            Font,

            /// <summary>
            /// Property containing tooltip to display when hovering the mouse over the object.
            /// </summary>
            TooltipText,

            /// <summary>
            /// Property containing border style for the object.
            /// </summary>
            BorderStyle,

            /// <summary>
            /// Property containing background image to display.
            /// </summary>
            Image,

            /// <summary>
            /// Property containing image scaling mode to use with background image.
            /// </summary>
            ImageScalingMode,

            /// <summary>
            /// Property containing image alignment to use with background image.
            /// </summary>
            ImageAlignment,

            /// <summary>
            /// Property containing the object to assign to a group row to get a renderer for that row.
            /// </summary>
            GroupHeaderRowRenderer,

            /// <summary>
            /// Property containing the type of group header.
            /// </summary>
            GroupHeaderType,

            /// <summary>
            /// Property containing the row height.
            /// </summary>
            RowHeight,

            /// <summary>
            /// End colour for gradiant fill.
            /// </summary>
            GradientBackColor,
        }

        /// <summary>
        /// Contains the property values for the cell style.
        /// </summary>
        private readonly Dictionary<StyleProperty, object> _styleProperties = new Dictionary<StyleProperty, object>();

        /// <summary>
        /// Used when suspending property changes.
        /// </summary>
        private bool _suppressPropertyChange;

        /// <summary>
        /// Initializes static members of the <see cref="GridViewStyle"/> class.
        /// </summary>
        static GridViewStyle()
        {
            // The default table must cover every StyleProperty value. GetProperty and
            // IsPropertyDefault index it directly, so a missing entry throws KeyNotFoundException.
            s_defaultProperties = new Dictionary<StyleProperty, object>();
            // Names are computed once so that SetProperty does not call Enum.ToString on every
            // change notification.
            s_stylePropertyStrings = new Dictionary<StyleProperty, string>
                                        {
                                            { StyleProperty.BackColor, StyleProperty.BackColor.ToString() }, 
                                            { StyleProperty.ForeColor, StyleProperty.ForeColor.ToString() }, 
                                            { StyleProperty.Alignment, StyleProperty.Alignment.ToString() }, 
                                            { StyleProperty.Font, StyleProperty.Font.ToString() }, 
                                            { StyleProperty.TooltipText, StyleProperty.TooltipText.ToString() }, 
                                            { StyleProperty.BorderStyle, StyleProperty.BorderStyle.ToString() }, 
                                            { StyleProperty.Image, StyleProperty.Image.ToString() }, 
                                            { StyleProperty.ImageScalingMode, StyleProperty.ImageScalingMode.ToString() }, 
                                            { StyleProperty.ImageAlignment, StyleProperty.ImageAlignment.ToString() }, 
                                            { StyleProperty.GroupHeaderRowRenderer, StyleProperty.GroupHeaderRowRenderer.ToString() }, 
                                            { StyleProperty.GroupHeaderType, StyleProperty.GroupHeaderType.ToString() }, 
                                            { StyleProperty.RowHeight, StyleProperty.RowHeight.ToString() }, 
                                            { StyleProperty.GradientBackColor, StyleProperty.GradientBackColor.ToString() }
                                        };

            s_defaultProperties.Add(StyleProperty.BackColor, Color.Empty);
            s_defaultProperties.Add(StyleProperty.ForeColor, Color.Empty);
            s_defaultProperties.Add(StyleProperty.Alignment, DataGridViewContentAlignment.NotSet);
            s_defaultProperties.Add(StyleProperty.Font, null);
            s_defaultProperties.Add(StyleProperty.TooltipText, string.Empty);
            // This one border instance is the shared default. A style that never set BorderStyle
            // returns it from GetProperty, so changes made through that getter affect every such
            // style.
            s_defaultProperties.Add(StyleProperty.BorderStyle, new GridViewBorderStyle());
            s_defaultProperties.Add(StyleProperty.Image, null);
            s_defaultProperties.Add(StyleProperty.ImageScalingMode, ImageScalingMode.NotSet);
            s_defaultProperties.Add(StyleProperty.RowHeight, DefaultRowHeight);
            s_defaultProperties.Add(StyleProperty.ImageAlignment, DataGridViewContentAlignment.NotSet);
            s_defaultProperties.Add(StyleProperty.GroupHeaderType, GroupHeaderType.NotSet);
            s_defaultProperties.Add(StyleProperty.GradientBackColor, Color.Empty);
            s_defaultProperties.Add(StyleProperty.GroupHeaderRowRenderer, null);

            // The values are cached in a typed array so that IsDefault, Merge and Clone do not
            // call Enum.GetValues on every call.
            Array allPropertyValues = Enum.GetValues(typeof(StyleProperty));
            s_allProperties = new StyleProperty[allPropertyValues.Length];
            int i = 0;
            foreach (StyleProperty value in allPropertyValues)
            {
                s_allProperties[i++] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether property change notification is suppressed.
        /// </summary>
        [Browsable(false)]
        public bool IsSuppressPropertyChange
        {
            get
            {
                return this._suppressPropertyChange;
            }

            set
            {
                this._suppressPropertyChange = value;
            }
        }

        /// <summary>
        /// Gets or sets tooltip to display when hovering the mouse over the cell.
        /// </summary>
        [DefaultValue(null)]
        public string TooltipText
        {
            get
            {
                return (string)this.GetProperty(StyleProperty.TooltipText);
            }

            set
            {
                this.SetProperty(StyleProperty.TooltipText, value);
            }
        }


        /// <summary>
        /// Gets or sets text alignment for the cell.
        /// </summary>
        [DefaultValue(DataGridViewContentAlignment.NotSet)]
        public DataGridViewContentAlignment Alignment
        {
            get
            {
                return (DataGridViewContentAlignment)this.GetProperty(StyleProperty.Alignment);
            }

            set
            {
                this.SetProperty(StyleProperty.Alignment, value);
            }
        }

        /// <summary>
        /// Gets or sets cell background colour.
        /// </summary>
        /// <remarks>The background colour is used together with alpha blending. The numeric value of
        /// <see cref="Color.Transparent"/> is 0x00FFFFFF or 16777215 in decimal which
        /// means that we use alpha value 0 and set all the colour components to 255. As color is
        /// non-extensible and stored internally as 32 bit integer we cannot use the value 0.
        /// For the same reason we cannot set all 255 in all components as the alpha value
        /// would require value higher than 255 which does not fit into single byte.
        /// The solution is to use a different constant to initialize background colour value.
        /// We use <see cref="Color.Empty"/> which has 0 as the integer value. When we come across color
        /// that our internal implementation sees as empty we will treat it as an alpha value of
        /// 0 and skip alpha blending which will result in transparent blend. This way we can
        /// have a color that will blend over underlying colour even if the alpha blend is
        /// used.</remarks>
        [DefaultValue(typeof(Color), "Empty")]
        public Color BackColor
        {
            get
            {
                return (Color)this.GetProperty(StyleProperty.BackColor);
            }

            set
            {
                this.SetProperty(StyleProperty.BackColor, value);
            }
        }

        /// <summary>
        /// Gets or sets the height of the row being styled.
        /// </summary>
        [DefaultValue(22)]
        public int RowHeight
        {
            get
            {
                return (int)this.GetProperty(StyleProperty.RowHeight);
            }

            set
            {
                this.SetProperty(StyleProperty.RowHeight, value);
            }
        }

        /// <summary>
        /// Gets or sets cell text colour.
        /// </summary>
        /// <remarks>The text colour is set in the same manner as <see cref="BackColor" />. The text
        /// is not using blending but color set to Transparent value is still treated as same
        /// and will interpret UnSet class members.</remarks>
        [DefaultValue(typeof(Color), "Empty")]
        public Color ForeColor
        {
            get
            {
                return (Color)this.GetProperty(StyleProperty.ForeColor);
            }

            set
            {
                this.SetProperty(StyleProperty.ForeColor, value);
            }
        }

        /// <summary>
        /// Gets or sets the font used to display cell text.
        /// </summary>
        [DefaultValue(null)]
        public Font Font
        {
            get
            {
                return (Font)this.GetProperty(StyleProperty.Font);
            }

            set
            {
                this.SetProperty(StyleProperty.Font, value);
            }
        }

        /// <summary>
        /// Override object.ToString() to provide debugging info.
        /// </summary>
        /// <returns>Debug string.</returns>
        public override string ToString()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="lhs">Left hand side argument.</param>
        /// <param name="rhs">Right hand side argument.</param>
        /// <returns>True if equal.</returns>
        public static bool operator ==(object lhs, GridViewStyle rhs)
        {
            // The first cast avoids calling this operator again on the null test. Both sides null
            // counts as equal, and exactly one null counts as unequal.
            if ((object)rhs == null)
            {
                return lhs == null;
            }

            if (lhs == null)
            {
                return false;
            }
            
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="lhs">Left hand side argument.</param>
        /// <param name="rhs">Right hand side argument.</param>
        /// <returns>True if unequal.</returns>
        public static bool operator !=(object lhs, GridViewStyle rhs)
        {
            if ((object)rhs == null)
            {
                return lhs != null;
            }

            if (lhs == null)
            {
                return true;
            }

            return !lhs.Equals(rhs);
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="lhs">Left hand side argument.</param>
        /// <param name="rhs">Right hand side argument.</param>
        /// <returns>True if equal.</returns>
        public static bool operator ==(GridViewStyle lhs, object rhs)
        {
            // These overloads mirror the (object, GridViewStyle) ones so that comparisons with the
            // style on either side, or on both, take the same null rules.
            if (rhs == null)
            {
                return (object)lhs == null;
            }

            if ((object)lhs == null)
            {
                return false;
            }

            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="lhs">Left hand side argument.</param>
        /// <param name="rhs">Right hand side argument.</param>
        /// <returns>True if unequal.</returns>
        public static bool operator !=(GridViewStyle lhs, object rhs)
        {
            if (rhs == null)
            {
                return (object)lhs != null;
            }

            if ((object)lhs == null)
            {
                return true;
            }

            return !lhs.Equals(rhs);
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="lhs">Left hand side argument.</param>
        /// <param name="rhs">Right hand side argument.</param>
        /// <returns>True if equal.</returns>
        public static bool operator ==(GridViewStyle lhs, GridViewStyle rhs)
        {
            if ((object)rhs == null)
            {
                return (object)lhs == null;
            }

            if ((object)lhs == null)
            {
                return false;
            }

            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="lhs">Left hand side argument.</param>
        /// <param name="rhs">Right hand side argument.</param>
        /// <returns>True if unequal.</returns>
        public static bool operator !=(GridViewStyle lhs, GridViewStyle rhs)
        {
            if ((object)rhs == null)
            {
                return (object)lhs != null;
            }

            if ((object)lhs == null)
            {
                return true;
            }

            return !lhs.Equals(rhs);
        }

        /// <summary>
        /// When overriden determines whether or not two objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare with this object.</param>
        /// <returns>True if the two objects are the same.</returns>
        public override bool Equals(object obj)
        {
            // Styles of different runtime types are never equal, even when all of their values
            // match.
            if (obj == null || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }

            /* Compare properties */
            var rhs = obj as GridViewStyle;
            // Values are read through GetProperty, so an unset value and a value stored equal to
            // its default compare the same.
            foreach (StyleProperty property in Enum.GetValues(typeof(StyleProperty)))
            {
                var lhsValue = this.GetProperty(property);
                var rhsValue = rhs.GetProperty(property);

                if (!GridUtils.AreClassesEqual(lhsValue, rhsValue))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a hash code for this instance.
        /// </summary>
        /// <returns>Hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // This uses the usual 31-multiplier scheme over the same GetProperty values that
            // Equals compares. For example, two properties with hashes 5 and 7 give 31*(31*1+5)+7
            // = 1123. Equal styles therefore always hash alike, but the hash changes whenever a
            // property changes.
            int hashCode = 1;

            foreach (StyleProperty property in Enum.GetValues(typeof(StyleProperty)))
            {
                var value = this.GetProperty(property);
                hashCode = (31 * hashCode) + (value == null ? 0 : value.GetHashCode());
            }

            return hashCode;
        }

        /// <summary>
        /// COnvert this to a <see cref="DataGridViewCellStyle"/>.
        /// </summary>
        /// <param name="dgvStyle">Style to update.</param>
        /// <returns>Output style.</returns>
        internal virtual DataGridViewCellStyle CreateDGVCellStyle(DataGridViewCellStyle dgvStyle)
        {
            Color emptyColor = Color.Empty;

            // Color.Empty means unset, so the grid's own background is kept. ForeColor below is
            // copied even when it is Empty.
            if (!emptyColor.Equals(this.BackColor))
            {
                dgvStyle.BackColor = this.BackColor;
            }

            if (this.Font != null)
            {
                dgvStyle.Font = this.Font;
            }

            dgvStyle.ForeColor = this.ForeColor;

            if (this.Alignment != DataGridViewContentAlignment.NotSet)
            {
                dgvStyle.Alignment = this.Alignment;
            }

            /* Cool feature: always show selection colour as the background colour */
            dgvStyle.SelectionBackColor = dgvStyle.BackColor;
            dgvStyle.SelectionForeColor = dgvStyle.ForeColor;

            // Tag lets code that holds only the grid style get back to this style object.
            dgvStyle.Tag = this;

            return dgvStyle;
        }

        /// <summary>
        /// Override OnPropertyChanged to check if we should do anything.
        /// </summary>
        /// <param name="property">Changed property.</param>
        protected override void OnPropertyChanged(string property)
        {
            // While suppression is on, no PropertyChanged reaches listeners, including the nested
            // border forwarding.
            if (!this._suppressPropertyChange)
            {
                base.OnPropertyChanged(property);
            }
        }

        /// <summary>
        /// Called when BorderStyle changes.
        /// </summary>
        /// <param name="sender">Who sent notification.</param>
        /// <param name="e">Property changed arguments.</param>
        private void AssociatedProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            /* Need to report the style above that the border style has changed */
            this.OnPropertyChanged("BorderStyle");
        }

        /// <summary>
        /// Determines if the property is equal to the default value.
        /// </summary>
        /// <param name="property">Style property to check.</param>
        /// <returns>True if the given property is equal to the default value and false otherwise.</returns>
        internal bool IsPropertyDefault(StyleProperty property)
        {
            object lhsValue = null;
            // A property that was never set always reports as default.
            if (!this._styleProperties.TryGetValue(property, out lhsValue))
            {
                /* If the property doesn't exist the the value must be equal to the default value */
                return true;
            }

            if (GridUtils.AreClassesEqual(s_defaultProperties[property], lhsValue))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if all properties are equal to the default value.
        /// </summary>
        /// <returns>True if all the properties are equal and false otherwise.</returns>
        public bool IsDefault()
        {
            foreach (StyleProperty property in s_allProperties)
            {
                if (!this.IsPropertyDefault(property))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets a property on this object.
        /// </summary>
        /// <param name="property">Property to set.</param>
        /// <param name="value">Property value.</param>
        internal void SetProperty(StyleProperty property, object value)
        {
            // In suppressed mode the value is stored without an equality check and without
            // subscribing to or unsubscribing from nested change events. A nested object stored
            // this way will not forward its changes.
            if (this._suppressPropertyChange)
            {
                /* When changing multiple values we set the value without side effects */
                this._styleProperties[property] = value;
                return;
            }

            object existingValue = null;
            this._styleProperties.TryGetValue(property, out existingValue);

            bool changed = false;
            // The first assignment always counts as a change, even when the value equals the
            // default, so a notification is raised and a nested object is subscribed.
            if (existingValue == null)
            {
                changed = true;
            }
            else
            {
                changed = !GridUtils.AreClassesEqual(existingValue, value);
                // The handler is detached only from a replaced object. If an equal value is
                // assigned again, the subscription stays on the old object, which remains stored,
                // and the new value is not subscribed.
                if (changed && existingValue is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)existingValue).PropertyChanged -= this.AssociatedProperty_PropertyChanged;
                }
            }

            this._styleProperties[property] = value;

            /* Check if something has changed */
            if (changed)
            {
                if (value is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)value).PropertyChanged += this.AssociatedProperty_PropertyChanged;
                }

                // Raised after the value is stored, so handlers reading the property see the new
                // value.
                this.OnPropertyChanged(s_stylePropertyStrings[property]);
            }
        }

        /// <summary>
        /// Gets a property from this object.
        /// </summary>
        /// <param name="property">Property to get.</param>
        /// <returns>Property value.</returns>
        internal object GetProperty(StyleProperty property)
        {
            object value = null;
            this._styleProperties.TryGetValue(property, out value);

            // A stored null is treated as unset and falls back to the default. A null therefore
            // cannot override a non-null default.
            if (value != null)
            {
                return value;
            }

            return s_defaultProperties[property];
        }

        /// <summary>
        /// Merge style colours together.
        /// </summary>
        /// <param name="baseColor">Colour to merge with.</param>
        /// <param name="colorToMerge">Colour to merge in.</param>
        /// <returns>Output colour.</returns>
        protected Color MergeColours(Color baseColor, Color colorToMerge)
        {
            // Empty keeps the base colour, because Empty means the colour was never set. An opaque
            // colour replaces the base outright.
            if (colorToMerge != Color.Empty)
            {
                if (colorToMerge.A == 0xFF)
                {
                    return colorToMerge;
                }

                /* Get percentage colour that is not transparent */
                return ColorHelper.InterpolateColor(baseColor, colorToMerge, 0xFF, 0xFF - colorToMerge.A);
            }

            return baseColor;
        }

        /// <summary>
        /// Merge this style's properties with another's.
        /// </summary>
        /// <param name="styleToMerge">Style whose properties to merge in.</param>
        public void Merge(GridViewStyle styleToMerge)
        {
            foreach (StyleProperty property in s_allProperties)
            {
                // Only non-default values are merged in, so an unset property in the other style
                // never clears a value in this one.
                if (!styleToMerge.IsPropertyDefault(property))
                {
                    var value = styleToMerge.GetProperty(property);
                    // Colour values are blended over this style's current colour rather than
                    // copied.
                    if (value is Color)
                    {
                        /* Merge colours */
                        Color newColor = this.MergeColours((Color)this.GetProperty(property), (Color)value);
                        this.SetProperty(property, newColor);
                    }
                    else if (value is ICloneable)
                    {
                        // Cloneable values are copied so the two styles do not share mutable
                        // objects, such as a border, and their change events.
                        this.SetProperty(property, ((ICloneable)value).Clone());
                    }
                    else
                    {
                        this.SetProperty(property, value);
                    }
                }
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Create a clone of this object.
        /// </summary>
        /// <returns>Clone.</returns>
        public virtual object Clone()
        {
            // The clone requires a public parameterless constructor on the runtime type. That
            // constructor's BorderStyle is overwritten below whenever this style stored one.
            GridViewStyle clone = Activator.CreateInstance(this.GetType()) as GridViewStyle;
            foreach (StyleProperty property in s_allProperties)
            {
                object value;
                // Only stored values are copied, so unset properties stay unset and keep falling
                // back to the defaults. Values are written straight to the dictionary, which means
                // no events are raised and nested change events are not subscribed.
                this._styleProperties.TryGetValue(property, out value);
                if (value != null)
                {
                    if (value is ICloneable)
                    {
                        clone._styleProperties[property] = ((ICloneable)value).Clone();
                    }
                    else
                    {
                        clone._styleProperties[property] = value;
                    }
                }
            }

            return clone;
        }

        #endregion
    }
}
