/*
 * Builds the ordered list of size steps that a WPF ribbon group can use as its width shrinks, with
 * each step holding one control size definition per adapter. Build runs four stage methods through
 * ApplyControlDefinition and then appends a fully collapsed step. Across the stages, Top items
 * keep their largest image. Middle items drop to small images at the third stage. Classic items
 * drop at the second. The image and label helpers decide the values from the adapter's size,
 * images and text.
 */
using System.Collections.Generic;
using System.Windows.Controls.Ribbon;

namespace Dalneza.FrontEnd.ClientStation.RibbonUI
{
    internal class RibbonGroupSizeDefinitionBuilder
    {
        #region Methods

        /// <summary>
        /// Control definitions are added in the order of the adapters list, so that list must match
        /// the order of the group's items.
        /// </summary>
        internal RibbonGroupSizeDefinitionBaseCollection Build(List<RibbonMenuItemAdapterBase> adapters)
        {
            RibbonGroupSizeDefinitionBaseCollection definitions = new RibbonGroupSizeDefinitionBaseCollection();

            // The first step is the widest: every item gets its largest available image and its
            // label where the size allows.
            ApplyControlDefinition(definitions, adapters, ApplyFirstControlDefinition);

            ApplyControlDefinition(definitions, adapters, ApplySecondControlDefinition);
            ApplyControlDefinition(definitions, adapters, ApplyThirdControlDefinition);
            ApplyControlDefinition(definitions, adapters, ApplyFourthControlDefinition);

            // This refers to the same collection, so the collapsed step is appended to definitions
            // itself.
            RibbonGroupSizeDefinitionBaseCollection definitionsPlus = definitions;

            // The collapsed step comes last, as the narrowest option once every item has been
            // shrunk.
            RibbonGroupSizeDefinition collapsedDefinition = new RibbonGroupSizeDefinition();
            collapsedDefinition.IsCollapsed = true;
            definitionsPlus.Add(collapsedDefinition);
            return (definitions);
        }

        #region Private Methods

        /// <summary>
        /// Adds one new group step and fills it with one control definition per adapter, letting
        /// the delegate set image size and label visibility. An empty adapters list still adds a
        /// step, but that step has no control definitions.
        /// </summary>
        private void ApplyControlDefinition(RibbonGroupSizeDefinitionBaseCollection definitions, List<RibbonMenuItemAdapterBase> adapters, ApplyControlDefinitionDelegate definitionDelegate)
        {
            RibbonGroupSizeDefinition groupDefinition = new RibbonGroupSizeDefinition();
            definitions.Add(groupDefinition);

            foreach (RibbonMenuItemAdapterBase adapter in adapters)
            {
                RibbonControlSizeDefinition controlDefinition = new RibbonControlSizeDefinition();
                groupDefinition.ControlSizeDefinitions.Add(controlDefinition);

                definitionDelegate(controlDefinition, adapter);
            }
        }

        private void ApplyFirstControlDefinition(RibbonControlSizeDefinition controlDefinition, RibbonMenuItemAdapterBase adapter)
        {
            controlDefinition.ImageSize = ApplyLargestImageAvailable(adapter);
            controlDefinition.IsLabelVisible = ShowLabelIfSizePermits(adapter);
        }

        private void ApplySecondControlDefinition(RibbonControlSizeDefinition controlDefinition, RibbonMenuItemAdapterBase adapter)
        {
            // Classic items shrink here while Top and Middle items stay large. Priorities with no
            // case leave the control definition at its defaults.
            switch (adapter.RenderPriority)
            {
                case Menus.MenuItemPriority.Classic:
                    {
                        controlDefinition.ImageSize = ApplySmallImageIfAvailable(adapter);
                        controlDefinition.IsLabelVisible = ShowLabelIfNoImage(adapter);
                        break;
                    }
                case Menus.MenuItemPriority.Top:
                case Menus.MenuItemPriority.Middle:
                    {
                        controlDefinition.ImageSize = ApplyLargestImageAvailable(adapter);
                        controlDefinition.IsLabelVisible = ShowLabelIfSizePermits(adapter);
                        break;
                    }
            }
        }

        private void ApplyThirdControlDefinition(RibbonControlSizeDefinition controlDefinition, RibbonMenuItemAdapterBase adapter)
        {
            // Middle items now get a small image but keep the size-based label rule, so a Middle
            // item sized above Classic still shows its text.
            switch (adapter.RenderPriority)
            {
                case Menus.MenuItemPriority.Classic:
                    {
                        controlDefinition.ImageSize = ApplySmallImageIfAvailable(adapter);
                        controlDefinition.IsLabelVisible = ShowLabelIfNoImage(adapter);
                        break;
                    }
                case Menus.MenuItemPriority.Middle:
                    {
                        controlDefinition.ImageSize = ApplySmallImageIfAvailable(adapter);
                        controlDefinition.IsLabelVisible = ShowLabelIfSizePermits(adapter);
                        break;
                    }
                case Menus.MenuItemPriority.Top:
                    {
                        controlDefinition.ImageSize = ApplyLargestImageAvailable(adapter);
                        controlDefinition.IsLabelVisible = ShowLabelIfSizePermits(adapter);
                        break;
                    }
            }
        }

        private void ApplyFourthControlDefinition(RibbonControlSizeDefinition controlDefinition, RibbonMenuItemAdapterBase adapter)
        {
            // This is the narrowest step before collapse: only Top items keep their large layout.
            switch (adapter.RenderPriority)
            {
                case Menus.MenuItemPriority.Classic:
                case Menus.MenuItemPriority.Middle:
                    {
                        controlDefinition.ImageSize = ApplySmallImageIfAvailable(adapter);
                        controlDefinition.IsLabelVisible = ShowLabelIfNoImage(adapter);
                        break;
                    }
                case Menus.MenuItemPriority.Top:
                    {
                        controlDefinition.ImageSize = ApplyLargestImageAvailable(adapter);
                        controlDefinition.IsLabelVisible = ShowLabelIfSizePermits(adapter);
                        break;
                    }
            }
        }

        /// <summary>
        /// A Large image needs both Large size and a large image. For example, a Large item with no
        /// large image but with a small image gets Small, and an item with no images gets
        /// Collapsed.
        /// </summary>
        private RibbonImageSize ApplyLargestImageAvailable(RibbonMenuItemAdapterBase adapter)
        {
            if ((adapter.RenderSize == Menus.MenuItemSize.Large) && (adapter.RenderLargeImage != null))
            {
                return (RibbonImageSize.Large);
            }
            else if (adapter.RenderImage != null)
            {
                return (RibbonImageSize.Small);
            }
            else
            {
                return (RibbonImageSize.Collapsed);
            }
        }

        private RibbonImageSize ApplySmallImageIfAvailable(RibbonMenuItemAdapterBase adapter)
        {
            if (adapter.RenderImage != null)
            {
                return (RibbonImageSize.Small);
            }
            else
            {
                return (RibbonImageSize.Collapsed);
            }
        }

        private bool ShowLabelIfSizePermits(RibbonMenuItemAdapterBase adapter)
        {
            // For example, a Classic item with an image gets no label, while the same item without
            // an image shows its text. Blank or whitespace text never shows a label.
            return ((string.IsNullOrWhiteSpace(adapter.RenderText) == false) && ((adapter.RenderSize > Menus.MenuItemSize.Classic) || (adapter.RenderImage == null)));
        }

        private bool ShowLabelIfNoImage(RibbonMenuItemAdapterBase adapter)
        {
            // When the item has no small image, its text is shown so the control still has
            // something visible; with an image, only the icon is shown.
            return ((string.IsNullOrWhiteSpace(adapter.RenderText) == false) && (adapter.RenderImage == null));
        }

        #endregion

        #endregion
        #region Delegates

        /// <summary>
        /// The signature shared by the stage methods that Build passes to ApplyControlDefinition.
        /// </summary>
        private delegate void ApplyControlDefinitionDelegate(RibbonControlSizeDefinition controlDefinition, RibbonMenuItemAdapterBase menuItem);

        #endregion
    }
}
