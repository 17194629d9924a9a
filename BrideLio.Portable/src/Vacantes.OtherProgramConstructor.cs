/*
 * Builds the Vacantes page with a VacantesCLS binding context, then fills its Datos.
 */
using Xamarin.Forms;

namespace BrideLio.Portable
{
  public partial class Vacantes : ContentPage
  {
    public Vacantes()
    {
      this.BindingContext = new VacantesCLS();
      InitializeComponent();

      ((VacantesCLS)this.BindingContext).Datos = new VacantesCLS().getVacantes();
    }

  }


}
