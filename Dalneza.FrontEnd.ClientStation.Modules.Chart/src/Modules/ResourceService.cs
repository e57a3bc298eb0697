/*
 * Loads chart icons from the client station's ResourceHandler into PictureManager's image lists,
 * and sets instrument icons on menu items. LoadImagesToManager runs only while the static
 * PictureManager.Cs2ResourcesLoaded flag is false. It clears each list and fills it by walking an
 * enum with Enum.GetValues, so images are appended in the enum's value order. Each add goes
 * through AddIconToImageListExt, which retries once after an out-of-memory error and logs instead
 * of throwing. When no icon maps to an enum value, most loops add icon 0 and call SetMissedImage
 * with a key made of the value name plus a list name. The three Associate methods read an index
 * from UIHelper and copy that image from the shared Icons list onto a ToolStripMenuItem.
 */
using System;
using System.Windows.Forms;

using Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces;
using Dalneza.FrontEnd.NETChart.ChartControl.ConfigurationDialog.Controls;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Menus;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartToolBar;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
  public abstract class ResourceService
  {
    /// <summary>
    /// Returns true only when an add finishes without throwing. On the first OutOfMemoryException
    /// it logs, runs a full collection and tries once more. Any other exception, or a failure on
    /// the retry, is logged and the method returns false, so callers never see the exception.
    /// </summary>
    public static bool AddIconToImageListExt(ResourceHandler rh, ImageList imageList, int iconId)
    {
      bool result = false;
      try
      {
        rh.AddIconToImageList(imageList, iconId);
        result = true;
      }
      catch (OutOfMemoryException ex)
      {
        // The log entry is written before collecting, so it is recorded even if the retry fails
        // again.
        Cs2CacheWrapper.DumpToCS2Log("Out of memory. Try to collect garbage", ex);

        // Try to clear memory
        GC.Collect();
        // Waiting for finalizers lets pending finalizers release what they hold. The second
        // Collect then reclaims the objects those finalizers freed, which the first pass could
        // not.
        GC.WaitForPendingFinalizers();
        GC.Collect();

        // There is only one retry. A second OutOfMemoryException also lands in the general catch
        // below, and the add is abandoned.
        try
        {
          rh.AddIconToImageList(imageList, iconId);
          result = true;
        }
        catch (Exception exAfter)
        {
          Cs2CacheWrapper.DumpToCS2Log("Impossible to load chart resources. Chart will be drawn without icons in menu", exAfter);
        }
      }
      catch (Exception ex)
      {
        // C# requires the OutOfMemoryException catch to come before this general one. Without that
        // order, out-of-memory errors would be logged here without the collect-and-retry step.
        Cs2CacheWrapper.DumpToCS2Log("Impossible to load chart resources. Chart will be drawn without icons in menu", ex);
      }
      return result;
    }

    /// <summary>
    /// Every list is filled in one pass, guarded by PictureManager.Cs2ResourcesLoaded. The flag is
    /// set at the end of the try block. If an exception reaches the outer catches, the flag stays
    /// false and the next call clears and rebuilds the lists from the start. Once the flag is true,
    /// later calls only set it again.
    /// </summary>
    public static void LoadImagesToManager()
    {
      try
      {
        // The resource handler and the PictureManager singleton are read once and shared by every
        // loop below.
        ResourceHandler res = ClientStation.Resources;
        PictureManager instance = PictureManager.Instance;

        if (!PictureManager.Cs2ResourcesLoaded)
        {
          // Clearing first makes the new images start at index 0 and stops a rebuild after a
          // failed pass from appending after stale entries.
          instance.ImagesForChart.Images.Clear();

          // ImagesForChart is filled by fixed calls rather than an enum loop, so each image's
          // position is set purely by the order of these calls.
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.DALNEZA);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartFileCommands.Save);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartFileCommands.Load);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, 6);
          AddIconToImageListExt(res, instance.ImagesForChart, 7);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.ToolStrip);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.Annotations_Group);
          AddIconToImageListExt(res, instance.ImagesForChart, 0);
          AddIconToImageListExt(res, instance.ImagesForChart, (int)ChartIcon.Strike_Thru);

          // Missed-image keys join an enum value's name with a list name. For example, a value
          // named Save gives "SaveImagesForChart".
          instance.SetMissedImage(ChartFileCommands.Save + "ImagesForChart");
          instance.SetMissedImage(ChartFileCommands.Export + "ImagesForChart");
          instance.SetMissedImage(ChartFileCommands.Print + "ImagesForChart");
          instance.SetMissedImage(ChartFileCommands.Load + "ImagesForChart");

          instance.ImagesForEdit.Images.Clear();

          // SystemIcon values are not indices themselves; GetIconIndex turns each one into the
          // index passed on to the add.
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editcopy));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editcut));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editpaste));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editredo));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editcut));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editpaste));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editdelete));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.seltool));
          AddIconToImageListExt(res, instance.ImagesForEdit, res.GetIconIndex(SystemIcon.editdelete));

          instance.ImagesForView.Images.Clear();

          // Each view command is matched in three steps. First its name, with underscores removed,
          // is looked up in ChartIcon. If that fails, the switch below tries an explicit mapping.
          // If that fails too, -1 stays and a placeholder is added.
          foreach (ViewMenuCommands viewImage in Enum.GetValues(typeof(ViewMenuCommands)))
          {
            // -1 missed
            int imageIndex = -1;
            // For example, Time_and_Sales becomes "TimeandSales". Enum.IsDefined with a string is
            // case-sensitive, so the ChartIcon name must match exactly.
            string imageStr = viewImage.ToString().Replace("_", "");
            if (Enum.IsDefined(typeof(ChartIcon), imageStr))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), imageStr);
              imageIndex = (int)icon;
            }
            else
            {
              // The switch runs only for names that ChartIcon does not define. Commands not listed
              // here keep -1.
              switch (viewImage)
              {
                case ViewMenuCommands.Time_and_Sales:
                  imageIndex = (int)ChartViewIcon.ViewMenuTimeAndSales;
                  break;
                case ViewMenuCommands.Level_II_Info:
                  imageIndex = (int)ChartViewIcon.ViewMenuLevelII_Info;
                  break;
                case ViewMenuCommands.Next_Chart:
                  imageIndex = (int)ChartViewIcon.ViewMenuNext;
                  break;
                case ViewMenuCommands.Place_Ask_Order:
                  imageIndex = (int)ChartViewIcon.ViewMenuPlaceAskOrder;
                  break;
                case ViewMenuCommands.Place_Bid_Order:
                  imageIndex = (int)ChartViewIcon.ViewMenuPlaceBidOrder;
                  break;
                case ViewMenuCommands.Open_Orders:
                  imageIndex = (int)ChartViewIcon.ViewMenuOpenOrders;
                  break;
                case ViewMenuCommands.Previous_Chart:
                  imageIndex = 29;
                  break;
                case ViewMenuCommands._15_min_preopen_mode:
                  imageIndex = (int)ChartViewIcon.Preopen_15_min;
                  break;
                case ViewMenuCommands.BBA_History:
                  imageIndex = (int)ChartViewIcon.ViewMenuBBA_History;
                  break;
                case ViewMenuCommands.Open_Orders_Window:
                  imageIndex = (int)ChartViewIcon.ViewMenuOpenOrdersWindow;
                  break;
                case ViewMenuCommands.Order_Book:
                  imageIndex = (int)ChartViewIcon.ViewMenuOrderBook;
                  break;
              }
            }
            // Adding icon 0 for a missed command still uses one slot, so the commands after it
            // keep their positions in ImagesForView.
            if (imageIndex != -1)
            {
              AddIconToImageListExt(res, instance.ImagesForView, imageIndex);
            }
            else
            {
              AddIconToImageListExt(res, instance.ImagesForView, 0); //missed
              instance.SetMissedImage(viewImage + "ImagesForView");
            }
          }

          instance.ImagesForChartTypes.Images.Clear();
          // Chart types are matched by their exact name, with no underscores removed. BBA and
          // BBA_History are mapped explicitly when ChartIcon has no member of the same name.
          foreach (ChartType chart in Enum.GetValues(typeof(ChartType)))
          {
            if (Enum.IsDefined(typeof(ChartIcon), chart.ToString()))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), chart.ToString());
              AddIconToImageListExt(res, instance.ImagesForChartTypes, (int)icon);
            }
            else if (chart == ChartType.BBA)
            {
              AddIconToImageListExt(res, instance.ImagesForChartTypes, (int)ChartIcon.BBA_Chart);
            }
            else if (chart == ChartType.BBA_History)
            {
              AddIconToImageListExt(res, instance.ImagesForChartTypes, (int)ChartIcon.BBA_HistoryChart);
            }
            else
            {
              AddIconToImageListExt(res, instance.ImagesForChartTypes, 0); //missed
              instance.SetMissedImage(chart + "ImagesForAnnotations");
            }
          }

          instance.ImagesForStudies.Images.Clear();
          // Studies are looked up in ChartStudyIcon rather than ChartIcon, and that enum's value
          // is used as the icon index.
          foreach (Studies study in Enum.GetValues(typeof(Studies)))
          {
            if (Enum.IsDefined(typeof(ChartStudyIcon), study.ToString()))
            {
              ChartStudyIcon icon = (ChartStudyIcon)Enum.Parse(typeof(ChartStudyIcon), study.ToString());
              AddIconToImageListExt(res, instance.ImagesForStudies, (int)icon);
            }
            else
            {
              AddIconToImageListExt(res, instance.ImagesForStudies, 0); //missed
              instance.SetMissedImage(study + "ImagesForStudies");
            }
          }

          // Each annotation name gets the "Annotations" prefix and loses its underscores before
          // the ChartIcon lookup. For example, Dynamic_settings becomes
          // "AnnotationsDynamicsettings"; if ChartIcon does not define that name, the branch below
          // maps it to AnnotationsMouseBind.
          foreach (Annotations anno in Enum.GetValues(typeof(Annotations)))
          {
            string save = "Annotations" + anno.ToString().Replace("_", "");
            if (Enum.IsDefined(typeof(ChartIcon), save))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), save);
              AddIconToImageListExt(res, instance.ImagesForAnnotations, (int)icon);
            }
            else
            {
              // These explicit mappings run only after the prefixed-name lookup has failed.
              if (anno == Annotations.Studies)
              {
                ChartIcon icon = ChartIcon.AnnotationsStudies;
                AddIconToImageListExt(res, instance.ImagesForAnnotations, (int)icon);
              }
              else if (anno == Annotations.Dynamic_settings)
              {
                ChartIcon icon = ChartIcon.AnnotationsMouseBind;
                AddIconToImageListExt(res, instance.ImagesForAnnotations, (int)icon);
              }
              else if (anno == Annotations.Studies_settings)
              {
                ChartIcon icon = ChartIcon.AnnotationsStudySettings;
                AddIconToImageListExt(res, instance.ImagesForAnnotations, (int)icon);
              }
              else
              {
                AddIconToImageListExt(res, instance.ImagesForAnnotations, 0); //missed
                instance.SetMissedImage(anno + "ImagesForAnnotations");
              }
            }
          }

          instance.ImagesForSettings.Images.Clear();
          // Settings use the exact enum name for the ChartIcon lookup. Only Trading and
          // Open_orders have fallbacks, taken from OtherIcon and ChartViewIcon.
          foreach (DALNEZAContextMenu setting in Enum.GetValues(typeof(DALNEZAContextMenu)))
          {
            string save = setting.ToString();
            // Personalized_Volume is tested before the name lookup, so it gets the placeholder
            // even if ChartIcon has a member of the same name.
            if (setting == DALNEZAContextMenu.Personalized_Volume)
            {
              AddIconToImageListExt(res, instance.ImagesForSettings, 0); //missed
              instance.SetMissedImage(setting + "ImagesForSettings");
            }
            else if (Enum.IsDefined(typeof(ChartIcon), save))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), save);
              AddIconToImageListExt(res, instance.ImagesForSettings, (int)icon);
            }
            else if (setting == DALNEZAContextMenu.Trading)
            {
              AddIconToImageListExt(res, instance.ImagesForSettings, (int)OtherIcon.OM_TRADER_MRU);
            }
            else if (setting == DALNEZAContextMenu.Open_orders)
            {
              AddIconToImageListExt(res, instance.ImagesForSettings, (int)ChartViewIcon.ViewMenuOpenOrders);
            }
            else
            {
              AddIconToImageListExt(res, instance.ImagesForSettings, 0); //missed
              instance.SetMissedImage(setting + "ImagesForSettings");
            }
          }

          instance.ImagesForToolBar.Images.Clear();
          // Toolbar buttons are matched in the order of this chain. Bookmark is tested before the
          // name lookup and uses a fixed icon id. The remaining special cases apply only when the
          // exact name is not a ChartIcon member.
          foreach (ChartToolBarButtons tb in Enum.GetValues(typeof(ChartToolBarButtons)))
          {
            string save = tb.ToString();
            if (tb == ChartToolBarButtons.Bookmark)
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, 2152);
            }
            else if (Enum.IsDefined(typeof(ChartIcon), save))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), save);
              AddIconToImageListExt(res, instance.ImagesForToolBar, (int)icon);
            }
            else if (tb == ChartToolBarButtons.Open_Orders)
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, (int)ChartViewIcon.ViewMenuOpenOrders);
            }
            else if (tb == ChartToolBarButtons.BBA_History)
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, 2139);
            }
            else if (tb == ChartToolBarButtons.Order_Book)
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, 2140);
            }
            else if (tb == ChartToolBarButtons.ChartChange_1_Minute)
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, 2144);
            }
            else if (tb == ChartToolBarButtons.ChartChange_30_Second)
            {
              // The 30-second chart button and Study_Settings reuse the annotation icons chosen
              // above for Dynamic_settings and Studies_settings.
              AddIconToImageListExt(res, instance.ImagesForToolBar, (int)ChartIcon.AnnotationsMouseBind);
            }
            else if (tb == ChartToolBarButtons.Study_Settings)
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, (int)ChartIcon.AnnotationsStudySettings);
            }
            else if (tb == ChartToolBarButtons.Level_II_Server)
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, 2135);
            }
            else if (tb == ChartToolBarButtons.Time_Sales_Server)
            {
              res.AddIconToImageList(instance.ImagesForToolBar, 2136);
            }
            else
            {
              AddIconToImageListExt(res, instance.ImagesForToolBar, 0); //missed
              instance.SetMissedImage(tb + "ImagesForToolBar");
            }
          }

          instance.ImagesForGrid.Images.Clear();
          // Grid names lose their underscores before the ChartIcon lookup, as the view commands
          // do.
          foreach (Grids grid in Enum.GetValues(typeof(Grids)))
          {
            string save = grid.ToString().Replace("_", "");
            if (Enum.IsDefined(typeof(ChartIcon), save))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), save);
              AddIconToImageListExt(res, instance.ImagesForGrid, (int)icon);
            }
            else
            {
              AddIconToImageListExt(res, instance.ImagesForGrid, 0); //missed
              instance.SetMissedImage(grid + "ImagesForGrid");
            }
          }

          instance.ImagesForDrawing.Images.Clear();
          // Drawing images try their exact name in ChartIcon first. Instrument icons are taken
          // from UIHelper.GetInstrumentIconId, with the instrument type, subtype NA and the
          // ContractDetailsExt icon kind.
          foreach (PictureManager.DrawingImages image in Enum.GetValues(typeof(PictureManager.DrawingImages)))
          {
            string save = image.ToString();
            if (Enum.IsDefined(typeof(ChartIcon), save))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), save);
              int index = (int)icon;
              AddIconToImageListExt(res, instance.ImagesForDrawing, index);
            }
            else if (image == PictureManager.DrawingImages.Auction_Order)
            {
              // Auction_Order takes its icon from OtherIcon rather than ChartIcon.
              AddIconToImageListExt(res, instance.ImagesForDrawing, (int)OtherIcon.PreOpenOrMrktOpenAuction);
            }
            else if (image == PictureManager.DrawingImages.SpreadIcon)
            {
              AddIconToImageListExt(res, instance.ImagesForDrawing, UIHelper.GetInstrumentIconId
                                                        (InstrumentTypes.Spread,
                                                         InstrumentSubTypes.NA,
                                                         ContractIconType.ContractDetailsExt));
            }
            else if (image == PictureManager.DrawingImages.SpreadMultilegIcon)
            {
              AddIconToImageListExt(res, instance.ImagesForDrawing, UIHelper.GetInstrumentIconId
                                                        (InstrumentTypes.MultilegSpread,
                                                         InstrumentSubTypes.NA,
                                                         ContractIconType.ContractDetailsExt));
            }
            else if (image == PictureManager.DrawingImages.SpreadMultilegLegsSpecificIcon)
            {
              AddIconToImageListExt(res, instance.ImagesForDrawing, UIHelper.GetInstrumentIconId
                                                        (InstrumentTypes.MultilegLegsSpecificSpread,
                                                         InstrumentSubTypes.NA,
                                                         ContractIconType.ContractDetailsExt));
            }
            else if (image == PictureManager.DrawingImages.StockIcon)
            {
              AddIconToImageListExt(res, instance.ImagesForDrawing, UIHelper.GetInstrumentIconId
                                                        (InstrumentTypes.Stock,
                                                         InstrumentSubTypes.NA,
                                                         ContractIconType.ContractDetailsExt));
            }
            else if (image == PictureManager.DrawingImages.IndexIcon)
            {
              AddIconToImageListExt(res, instance.ImagesForDrawing, UIHelper.GetInstrumentIconId
                                                        (InstrumentTypes.Index,
                                                         InstrumentSubTypes.NA,
                                                         ContractIconType.ContractDetailsExt));
            }
            else if (image == PictureManager.DrawingImages.IndexNotCalculatedIcon)
            {
              AddIconToImageListExt(res, instance.ImagesForDrawing, UIHelper.GetInstrumentIconId
                                                        (InstrumentTypes.IndexNotCalculated,
                                                         InstrumentSubTypes.NA,
                                                         ContractIconType.ContractDetailsExt));
            }
            else if (image == PictureManager.DrawingImages.OptionIcon)
            {
              AddIconToImageListExt(res, instance.ImagesForDrawing, UIHelper.GetInstrumentIconId
                                                        (InstrumentTypes.Option,
                                                         InstrumentSubTypes.NA,
                                                         ContractIconType.ContractDetailsExt));
            }
            else
            {
              instance.SetMissedImage(image + "ImagesForDrawing");
            }
          }

          instance.ImagesForTrade.Images.Clear();
          // Trade pictures are matched in this order: OtherIcon names first, then the explicit
          // cases, then ChartIcon names, then the fallback. A name defined in both OtherIcon and
          // ChartIcon therefore uses the OtherIcon value.
          foreach (PictureManager.TradePicture image in Enum.GetValues(typeof(PictureManager.TradePicture)))
          {
            string save = image.ToString();
            // The index starts at 0 and stays 0 unless a branch sets it, so OpenOrder and
            // unmatched pictures use icon 0. Names defined in OtherIcon, such as CancelOrder, use
            // that icon.
            int index = 0;
            if (Enum.IsDefined(typeof(OtherIcon), save))
            {
              // The parsed OtherIcon value is used directly as the icon index.
              index = (int)Enum.Parse(typeof(OtherIcon), save);
              AddIconToImageListExt(res, instance.ImagesForTrade, index);
            }
            else if (image == PictureManager.TradePicture.BID)
            {
              AddIconToImageListExt(res, instance.ImagesForTrade, (int)OtherIcon.Bid);
            }
            else if (image == PictureManager.TradePicture.OFFER)
            {
              AddIconToImageListExt(res, instance.ImagesForTrade, (int)OtherIcon.Ask);
            }
            else if (image == PictureManager.TradePicture.PlaceOrder)
            {
              // The order icons reuse the Spread instrument's create-order icon kinds and are not
              // tied to a real instrument. CreateOrder below uses the ContractCreateOrderState0
              // variant.
              index = UIHelper.GetInstrumentIconId(InstrumentTypes.Spread, InstrumentSubTypes.NA, ContractIconType.ContractCreateOrder);
              AddIconToImageListExt(res, instance.ImagesForTrade, index);
            }
            else if (image == PictureManager.TradePicture.OpenOrder)
            {
              AddIconToImageListExt(res, instance.ImagesForTrade, index);
            }
            else if (image == PictureManager.TradePicture.CancelOrder)
            {
              AddIconToImageListExt(res, instance.ImagesForTrade, index);
            }
            else if (image == PictureManager.TradePicture.CreateOrder)
            {
              index = UIHelper.GetInstrumentIconId(InstrumentTypes.Spread, InstrumentSubTypes.NA, ContractIconType.ContractCreateOrderState0);
              AddIconToImageListExt(res, instance.ImagesForTrade, index);
            }
            else if (Enum.IsDefined(typeof(ChartIcon), save))
            {
              ChartIcon icon = (ChartIcon)Enum.Parse(typeof(ChartIcon), save);
              AddIconToImageListExt(res, instance.ImagesForTrade, (int)icon);
            }
            else
            {
              // Here index is still 0, so unmatched pictures get icon 0 like the other
              // placeholders.
              AddIconToImageListExt(res, instance.ImagesForTrade, index); //missed
              instance.SetMissedImage(image + "ImagesForDrawing");
            }
          }

          instance.ImagesForCustomToolbarManager.Images.Clear();
          // Every custom toolbar manager button gets placeholder icon 0 and a missed key.
          // Type.Name gives the simple type name, so a key reads like the value name followed by
          // "CustomToolbarManagerButtons".
          foreach (PictureManager.CustomToolbarManagerButtons image in Enum.GetValues(typeof(PictureManager.CustomToolbarManagerButtons)))
          {
            AddIconToImageListExt(res, instance.ImagesForCustomToolbarManager, 0); //missed
            instance.SetMissedImage(image + typeof(PictureManager.CustomToolbarManagerButtons).Name);
          }

          instance.ImagesForCustomToolbar.Images.Clear();
          // Each custom toolbar icon's underlying enum value is used directly as the resource icon
          // id.
          foreach (PictureManager.CustomToolbarIcons image in Enum.GetValues(typeof(PictureManager.CustomToolbarIcons)))
          {
            AddIconToImageListExt(res, instance.ImagesForCustomToolbar, (int)image);
            instance.SetMissedImage(image + typeof(PictureManager.CustomToolbarIcons).Name);
          }
        }
        // Reached only when no exception has left the try block, so the lists are not rebuilt on
        // later calls.
        PictureManager.Cs2ResourcesLoaded = true;
      }
      catch (ClientStationException ex)
      {
        // ClientStationException is logged and not rethrown, so a chart can still open without its
        // menu icons.
        Cs2CacheWrapper.DumpToCS2Log("Impossible to load chart resources. Chart will be drawn without icons in menu", ex);
      }
      catch (Exception ex)
      {
        // Exceptions that Util.IsCriticalException reports are rethrown with a bare throw, which
        // keeps the original stack trace. All others are logged like the ClientStationException
        // above.
        if (Util.IsCriticalException(ex))
        {
          throw;
        }
        Cs2CacheWrapper.DumpToCS2Log("Impossible to load chart resources. Chart will be drawn without icons in menu", ex);
      }
    }

    /// <summary>
    /// The index comes from UIHelper.GetInstrumentIconIndex for the instrument with the
    /// ContractCreateOrder kind. The image is then taken from the handler's shared Icons list.
    /// Nothing happens when barItem or the handler is null. Only ClientStationException is caught;
    /// other exceptions, such as an out-of-range index from the image collection, reach the caller.
    /// </summary>
    public static void AssociateOpenOrderEditIcon(ToolStripMenuItem barItem, InstrumentData instrument)
    {
      try
      {
        ResourceHandler res = ClientStation.Resources;
        // Casting to object makes this a reference check that ignores any == operator defined on
        // ResourceHandler.
        if ((null != barItem) && (null != (object)res))
        {
          int index = UIHelper.GetInstrumentIconIndex(instrument, ContractIconType.ContractCreateOrder);
          barItem.Image = res.Icons.Images[index];
        }
      }
      catch (ClientStationException ex)
      {
        Cs2CacheWrapper.DumpToCS2Log("Impossible to load chart resources. Chart will be drawn without icons in menu", ex);
      }
    }

    /// <summary>
    /// Works the same way as AssociateOpenOrderEditIcon, with the same ContractCreateOrder kind, so
    /// both menu items get the same instrument icon.
    /// </summary>
    public static void AssociateOpenOrderCancelIcon(ToolStripMenuItem barItem, InstrumentData instrument)
    {
      try
      {
        ResourceHandler res = ClientStation.Resources;
        if ((null != barItem) && (null != (object)res))
        {
          int index = UIHelper.GetInstrumentIconIndex(instrument, ContractIconType.ContractCreateOrder);
          barItem.Image = res.Icons.Images[index];
        }
      }
      catch (ClientStationException ex)
      {
        Cs2CacheWrapper.DumpToCS2Log("Impossible to load chart resources. Chart will be drawn without icons in menu", ex);
      }
    }
    /// <summary>
    /// Works the same way as the two methods above, but uses the ContractCreateOrderState0 icon
    /// kind for the instrument.
    /// </summary>
    public static void AssociateClosePositionIcon(ToolStripMenuItem barItem, InstrumentData instrument)
    {
      try
      {
        ResourceHandler res = ClientStation.Resources;
        if ((null != barItem) && (null != (object)res))
        {
          int index = UIHelper.GetInstrumentIconIndex(instrument, ContractIconType.ContractCreateOrderState0);
          barItem.Image = res.Icons.Images[index];
        }
      }
      catch (ClientStationException ex)
      {
        Cs2CacheWrapper.DumpToCS2Log("Impossible to load chart resources. Chart will be drawn without icons in menu", ex);
      }
    }
  }
}
