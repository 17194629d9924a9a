/*
 * View model for an appointments screen that lists contacts and opens a calendar page for the one
 * tapped. The constructor records the screen in preferences, fills Usuarios, reads the title,
 * wires the commands and scales margins and font sizes to the screen. A tap resolves the cell's
 * ExtAuthor and pushes a Calendario modal for it. Regresar and Cerrar close the page or end the
 * session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace BrideLio.Portable
{
	public class CitasVM : NotifyPropertyChangedBase
	{
		#region Variables y Objetos
		private string titulo = "CITAS";
		private Thickness marginMenu;
		private Thickness marginLogo;
		private Thickness marginSombra;
		private ObservableCollection<ExtAuthor> usuarios;
		private double sizeBody;
		private double sizeSmall;
		private double sizeTitle;
		private double sizeSubtitle;
		#endregion
		#region Get y Set
		public ImageSource SourceLogo => ImageSource.FromStream(() =>new MemoryStream(App.DPreferencias.LogoBlanco));
		public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
		public Command RegresarCommand { get; set; }
		public Command CerrarCommand { get; set; }
		public Command TapCommand { get; set; }

		public string Titulo { get => titulo; set { titulo = value; OnPropertyChanged("Titulo"); } }
		public Thickness MarginMenu { get => marginMenu; set { marginMenu = value; OnPropertyChanged("MarginMenu"); } }
		public Thickness MarginLogo { get => marginLogo; set { marginLogo = value; OnPropertyChanged("MarginLogo"); } }
		public Thickness MarginSombra { get => marginSombra; set { marginSombra = value; OnPropertyChanged("MarginSombra"); } }
		public ObservableCollection<ExtAuthor> Usuarios { get => usuarios; set { usuarios = value; OnPropertyChanged("Usuarios"); } }
		public double SizeBody { get => sizeBody; set { sizeBody = value; OnPropertyChanged("SizeBody"); } }
		public double SizeSmall { get => sizeSmall; set { sizeSmall = value; OnPropertyChanged("SizeSmall"); } }
		public double SizeTitle { get => sizeTitle; set { sizeTitle = value; OnPropertyChanged("SizeTitle"); } }
		public double SizeSubtitle { get => sizeSubtitle; set { sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); } }
		#endregion

		#region Metodos
		/// <summary>
		/// Any exception goes to Constants.GetError, and the steps after the failing one are
		/// skipped.
		/// </summary>
		public CitasVM()
        {
            try
            {
				App.DPreferencias.UOpcion = "CitasVM";
				Constants.GuardarPreferencias();

				ActualizarUsuarios();
				ParametrosRepository parametrosRepository = new ParametrosRepository();
				Parametro titu = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Menu", "Citas");
				if (titu != null && titu.Codigo != null)
					Titulo = titu.Descripcion;
				RegresarCommand = new Command(Regresar);
				CerrarCommand = new Command(Cerrar);
				TapCommand = new Command(Tap);

				MarginMenu = new Thickness(0, (App.ScreenHeight * -250) / 1280, 0, 0);
				MarginLogo = new Thickness(0, (App.ScreenHeight * 20) / 1280, 0, (App.ScreenHeight * 40) / 1280);
				MarginSombra = new Thickness((App.ScreenHeight * 20) / 1280, (App.ScreenHeight * 35) / 1280, 0, (App.ScreenHeight * 50) / 1280);
				// Same clamp as the chat screen: area/288000 limited to 0.75–1.60. For example,
				// 1280×720 gives 3.2, which clamps to 1.60, so SizeTitle is 38.4.
				var factor = App.ScreenHeight * App.ScreenWidth / 288000.0;

				if (factor < .75)
					factor = .75;
				if (factor > 1.60)
					factor = 1.60;

				SizeBody = factor * 16;
				SizeSmall = factor * 11.5;
				SizeTitle = factor * 24;
				SizeSubtitle = factor * 15;
			}
            catch (Exception error)
            {
				Constants.GetError(error);
            }
		}

		/// <summary>
		/// Only accounts with a non-zero NumeroEmpleado get a list, built from the plant's users
		/// with Tipo "U". Otherwise Usuarios is left unchanged, which is null on first
		/// construction.
		/// </summary>
		public void ActualizarUsuarios()
		{
			if (App.DPreferencias.NumeroEmpleado != 0)
			{
				List<ExtAuthor> lUsr = new List<ExtAuthor>();

				UsuariosRepository usuariosRepository = new UsuariosRepository();
				var uList = usuariosRepository.GetUsuarios(App.DPreferencias.Planta);
				uList.ForEach(i =>
				{
					ExtAuthor extAuthor = new ExtAuthor
					{
						ProfileImageSource = ImageSource.FromStream(() => new MemoryStream(i.Avatar)),
						Clave = i.Clave,
						Name = i.Nombre,
						Tipo = "U"
					};
					lUsr.Add(extAuthor);
				});

				Usuarios = new ObservableCollection<ExtAuthor>(lUsr);
			}
		}

		/// <summary>
		/// The command parameter must be the tapped ViewCell whose view is bound to an ExtAuthor.
		/// </summary>
		private void Tap(object celda)
		{
			try
			{
				var viewCell = celda as ViewCell;
				ExtAuthor item = (ExtAuthor)viewCell.View.BindingContext;
				OpenCalendario(item);
				viewCell.ForceUpdateSize();
			}
			catch (Exception error)
			{
				Constants.GetError(error);
			}
		}

		/// <summary>
		/// The calendar is pushed only when the modal stack holds exactly one page. After one push
		/// the count is 2, so further taps do nothing until the calendar is closed. The connection
		/// is checked and a garbage collection is forced before this test.
		/// </summary>
		public async void OpenCalendario(ExtAuthor extAuthor)
		{
			try
			{
				Conexion.RevisarConexion();
				GC.Collect();
				if (Application.Current.MainPage.Navigation.ModalStack.Count == 1)
				{
					Calendario calendario = new Calendario(extAuthor);
					await Application.Current.MainPage.Navigation.PushModalAsync(calendario);
				}
			}
			catch (Exception error)
			{
				Constants.GetError(error);
			}
		}

		/// <summary>
		/// Asks a MenuAnteriorVM main page to refresh its unread count, then awaits the modal pop.
		/// A failure shows the error and closes the application.
		/// </summary>
		private async void Regresar()
		{
			try
			{
				if (Application.Current.MainPage.BindingContext is MenuAnteriorVM menu)
					menu?.ActualizarMensajesSinLeer();
				await Application.Current.MainPage.Navigation.PopModalAsync();
			}
			catch (Exception error)
			{
				await Application.Current.MainPage.DisplayAlert("Error", error.Message, "ok");
				DependencyService.Get<ICloseApplication>().CloseApplication();
			}
		}

		/// <summary>
		/// After the user confirms, this unregisters through IRegister and replaces the main page
		/// with a new Login, discarding the navigation stack.
		/// </summary>
		private async void Cerrar()
		{
			try
			{
				bool rslt = await Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea cerrar sesión?", "Si", "No");
				if (rslt)
				{
					DependencyService.Get<IRegister>().UnRegistrar();
					Application.Current.MainPage = new Login(true);
				}
			}
			catch (Exception error)
			{
				Constants.GetError(error);
			}
		}
		#endregion
	}
}
