/*
 * Base menu control; its constructor runs the designer setup, and Init throws unless a derived
 * class overrides it.
 */
using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Menus
{
  public partial class BaseMenuUI : UserControl
  {
    public BaseMenuUI()
    {
      InitializeComponent();
    }

    public virtual void Init()
    {
      throw new NotImplementedException("Base classes must derive this method");
    }
  }
}
