/*
 * View model for a chat screen that first lists contacts and, once one is chosen, shows the
 * conversation with that contact in the same page. The constructor fills the contact list through
 * ActualizarUsuarios, which then calls MsgSinLeer for unread counts. It also reads the title,
 * wires the commands, scales margins and font sizes to the screen, and can jump straight into one
 * conversation. OpenChat sets UsuariosSel, rebuilds Items through ActualizarMensajes and flips
 * IsVibleLista so the view swaps panels; Regresar reverses that or closes the page. Me and
 * UsuariosSel must be set before ActualizarMensajes or NewMensaje run, and ListaChat, taken from
 * the page, is scrolled after each change to Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace BrideLio.Portable
{
	public class ChatVM : NotifyPropertyChangedBase
	{
		#region Variables y Objetos
		private string titulo = "CHAT";
		private ObservableCollection<ExtAuthor> usuarios;
		private ExtAuthor usuariosSel;
		private Thickness marginMenu;
		private Thickness marginLogo;
		private Thickness marginSombra;
		private ExtAuthor me;

		private ObservableCollection<ExtChatItem> items = new ObservableCollection<ExtChatItem>();

		private string tMensaje;

		private bool isVibleLista = true;
		private bool isVibleChat = false;

		private double sizeBody;
		private double sizeSmall;
		private double sizeTitle;
		private double sizeSubtitle;

		private Chat chatV;

		/// <summary>
		/// List view taken from the page in the constructor, used only to scroll to the newest chat
		/// item.
		/// </summary>
		private ListView ListaChat { get; set; }
		#endregion

		#region Get y Set
		public ImageSource SourceLogo => ImageSource.FromStream(() =>new MemoryStream(App.DPreferencias.LogoBlanco));
		public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));
		public ObservableCollection<ExtAuthor> Usuarios { get => usuarios; set { usuarios = value; OnPropertyChanged("Usuarios"); } }
		public ExtAuthor UsuariosSel { get => usuariosSel; set { usuariosSel = value; OnPropertyChanged("UsuariosSel"); } }
		public string Titulo { get => titulo; set { titulo = value;  OnPropertyChanged("Titulo"); } }
		public Thickness MarginMenu { get => marginMenu; set { marginMenu = value; OnPropertyChanged("MarginMenu"); } }
		public Thickness MarginLogo { get => marginLogo; set { marginLogo = value; OnPropertyChanged("MarginLogo"); } }
		public Thickness MarginSombra { get => marginSombra; set { marginSombra = value; OnPropertyChanged("MarginSombra"); } }
		public Command RegresarCommand { get; set; }
		public Command CerrarCommand { get; set; }
		public Command TapCommand { get; set; }
		public Command NewMessageCommand { get; set; }
		public Command TomarFotoCommand { get; set; }
		public ObservableCollection<ExtChatItem> Items { get => items; set { items = value;OnPropertyChanged("Items"); } }
		public ExtAuthor Me { get => me; set { me = value; OnPropertyChanged("Me"); } }
		/// <summary>
		/// Setting this also sets IsVibleChat to the opposite value, so changing it through this
		/// setter keeps the list and conversation panels complementary.
		/// </summary>
		public bool IsVibleLista { get => isVibleLista; set { isVibleLista = value; IsVibleChat = !value; OnPropertyChanged("IsVibleLista"); } }
		public bool IsVibleChat { get => isVibleChat; set { isVibleChat = value; OnPropertyChanged("IsVibleChat"); } }

		public string TMensaje { get => tMensaje; set { tMensaje = value; OnPropertyChanged("TMensaje");} }

		public double SizeBody { get => sizeBody; set { sizeBody = value; OnPropertyChanged("SizeBody"); } }
		public double SizeSmall { get => sizeSmall; set { sizeSmall = value; OnPropertyChanged("SizeSmall"); } }
		public double SizeTitle { get => sizeTitle; set { sizeTitle = value; OnPropertyChanged("SizeTitle"); } }
		public double SizeSubtitle { get => sizeSubtitle; set { sizeSubtitle = value; OnPropertyChanged("SizeSubtitle"); } }
		#endregion

		#region Metodos
		/// <summary>
		/// A non-empty id that matches a contact's Clave opens that conversation at once. Any
		/// exception goes to Constants.GetError, and the steps after the failing one are skipped.
		/// </summary>
		public ChatVM(Chat chat, string id)
		{
			try
			{
				App.DPreferencias.UOpcion = "ChatVM";
				Constants.GuardarPreferencias();

				chatV = chat;
				// ListaChat has to be assigned before the optional OpenChat call further down,
				// because ActualizarMensajes scrolls it.
				ListaChat = chat.LChat;
				ActualizarUsuarios();
				ParametrosRepository parametrosRepository = new ParametrosRepository();
				Parametro titu = parametrosRepository.GetParametro(App.DPreferencias.Planta, "Menu", "Chat");
				// The default "CHAT" title is kept unless the parameter exists and has a non-null
				// Codigo.
				if (titu != null && titu.Codigo != null)
					Titulo = titu.Descripcion;
				RegresarCommand = new Command(Regresar);
				CerrarCommand = new Command(Cerrar);
				TapCommand = new Command(Tap);
				NewMessageCommand = new Command(NewMensaje);
				TomarFotoCommand = new Command(TomarFoto);

				// Margins scale from a 1280-unit reference height. For example, ScreenHeight 640
				// gives a top margin of -125.
				MarginMenu = new Thickness(0, (App.ScreenHeight * -250) / 1280, 0, 0);
				MarginLogo = new Thickness(0, (App.ScreenHeight * 20) / 1280, 0, (App.ScreenHeight * 40) / 1280);
				MarginSombra = new Thickness((App.ScreenHeight * 20) / 1280, (App.ScreenHeight * 35) / 1280, 0, (App.ScreenHeight * 50) / 1280);

				// The factor is screen area over 288000, clamped to 0.75–1.60. For 720×400,
				// 288000/288000 = 1.0 and SizeBody is 16. For 1280×720, 921600/288000 = 3.2, which
				// clamps to 1.60 and gives SizeBody 25.6.
				var factor = App.ScreenHeight * App.ScreenWidth / 288000.0;

				if (factor < .75)
					factor = .75;
				if (factor > 1.60)
					factor = 1.60;

				SizeBody = factor * 16;
				SizeSmall = factor * 11.5;
				SizeTitle = factor * 24;
				SizeSubtitle = factor * 15;

				if (!string.IsNullOrEmpty(id))
				{
					ExtAuthor item = Usuarios.FirstOrDefault(i => i.Clave == id);
					if (item != null)
					{
						OpenChat(item);
					}
				}
			}
			catch (Exception error)
			{
				Constants.GetError(error);
			}
		}

		/// <summary>
		/// Returns keyboard focus to the page's message entry when that entry exists.
		/// </summary>
		private void Focus()
		{
			chatV.Mensaje?.Focus();
		}

		/// <summary>
		/// A non-zero NumeroEmpleado builds Me with Tipo "E" and the employee number as Clave, and
		/// lists the plant's users (Tipo "U"). Otherwise Me is Tipo "U", keyed by the user name,
		/// and the plant's employees are listed (Tipo "E"). Usuarios is replaced as a whole, then
		/// the unread counts are refreshed.
		/// </summary>
		public void ActualizarUsuarios()
		{
			List<ExtAuthor> lUsr = new List<ExtAuthor>();

			if (App.DPreferencias.NumeroEmpleado != 0)
			{
				Me = new ExtAuthor
				{
					Name = App.DPreferencias.Nombre,
					ProfileImageSource = ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Avatar)),
					Clave = App.DPreferencias.NumeroEmpleado.ToString(),
					Tipo = "E"
				};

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
			}
			else
			{
				Me = new ExtAuthor
				{
					Name = App.DPreferencias.Nombre,
					ProfileImageSource = ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Avatar)),
					Clave = App.DPreferencias.Usuario,
					Tipo = "U"
				};
				EmpleadosRepository empleadosRepository = new EmpleadosRepository();
				var eList = empleadosRepository.GetEmpleados(App.DPreferencias.Planta);
				eList.ForEach(i =>
				{
					ExtAuthor extAuthor = new ExtAuthor
					{
						ProfileImageSource = ImageSource.FromStream(() => new MemoryStream(i.Avatar)),
						Clave = i.Numero.ToString(),
						Name = $"{i?.ApellidoPaterno} {i?.ApellidoMaterno} {i?.Nombre}",
						Tipo = "E"
					};
					lUsr.Add(extAuthor);
				});
			}

			Usuarios = new ObservableCollection<ExtAuthor>(lUsr);

			MsgSinLeer();
		}

		/// <summary>
		/// Fetches unread counts keyed by sender for the current account, which is keyed by user
		/// name when NumeroEmpleado is 0 and by employee number otherwise. Every contact is first
		/// reset to 0 with a transparent badge, and contacts found in the result get their count
		/// and the theme color.
		/// </summary>
		public void MsgSinLeer()
		{
			MensajesRepository mensajesRepository = new MensajesRepository();
			var li = mensajesRepository.SinLeer(App.DPreferencias.Planta, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString());

			foreach (var item in Usuarios)
			{
				item.MensajesSinLeer = 0;
				item.ColorMensajesSinLeer = Color.Transparent;
				// Matching is by Clave, so repository keys must use the same text form as the
				// Clave built in ActualizarUsuarios.
				if (li.TryGetValue(item.Clave, out int nuevos))
				{
					item.MensajesSinLeer = nuevos;
					item.ColorMensajesSinLeer = (Color)App.Diccionario["ColorTema"];
					item.IsVisibleMensajesSinLeer = true;
				}
			}
		}

		/// <summary>
		/// The command parameter must be the tapped ViewCell whose view is bound to an ExtAuthor.
		/// The cell is re-measured after the conversation opens.
		/// </summary>
		private void Tap(object celda)
		{
			try
			{
				var viewCell = celda as ViewCell;
				ExtAuthor item = (ExtAuthor)viewCell.View.BindingContext;
				OpenChat(item);
				viewCell.ForceUpdateSize();
			}
			catch (Exception error)
			{
				Constants.GetError(error);
			}
		}

		/// <summary>
		/// UsuariosSel is set first because ActualizarMensajes reads its Clave. Pending push
		/// notifications of category "6" from this contact are cancelled, and the list is hidden
		/// last.
		/// </summary>
		private void OpenChat(ExtAuthor aSecionada)
		{
			UsuariosSel = aSecionada;
			ActualizarMensajes();
			DependencyService.Get<IPushCancel>().CancelPush("6", aSecionada.Clave);
			IsVibleLista = false;
		}

		/// <summary>
		/// Rebuilds Items from the messages between UsuariosSel and Me. A date separator (Tipo "C")
		/// goes before the first message and wherever the calendar day changes. For example,
		/// messages on the 3rd, the 3rd and the 4th yield separator, message, message, separator,
		/// message. Messages whose From equals Me.Clave are outgoing; all others are incoming, with
		/// the selected contact as author.
		/// </summary>
		public void ActualizarMensajes()
		{
			Items = new ObservableCollection<ExtChatItem>();
			MensajesRepository mensajesRepository = new MensajesRepository();
			var mensajes = mensajesRepository.Obtener(App.DPreferencias.Planta, UsuariosSel.Clave, Me.Clave);
			// dFecha is set from the first message, so the loop's dFecha.Value reads happen only
			// after it has a value. The first message matches its own separator's date, so no
			// duplicate separator is added.
			Mensaje u = mensajes.FirstOrDefault();
			DateTime? dFecha = null;

			if (u != null)
			{
				ExtChatItem cItem = new ExtChatItem
				{
					Fecha = u.Fecha,
					Text = u.Fecha.ToString("dd/MMM/yyyy"),
					Tipo = "C",
					Isline = true
				};

				Items.Add(cItem);
				ListaChat.ScrollTo(Items.LastOrDefault(), ScrollToPosition.Start, false);
				dFecha = u.Fecha;
			}

			foreach (var item in mensajes)
			{
				ExtChatItem cItem;

				if (dFecha.Value.Date != item.Fecha.Date)
				{
					cItem = new ExtChatItem
					{
						Fecha = item.Fecha,
						Text = item.Fecha.ToString("dd/MMM/yyyy"),
						Tipo = "C",
						Isline = true
					};

					Items.Add(cItem);
					ListaChat.ScrollTo(Items.LastOrDefault(), ScrollToPosition.Start, false);
					dFecha = item.Fecha;
				}

				ExtAuthor author;
				bool isIN = false;
				bool isOut = false;
				if (Me.Clave == item.From)
				{
					author = Me;
					isIN = false;
					isOut = true;
				}
				else
				{
					author = usuariosSel;
					isIN = true;
					isOut = false;
				}

				cItem = new ExtChatItem
				{
					Fecha = item.Fecha,
					Text = item.Texto,
					Author = author,
					Tipo = "T",
					IsIn = isIN,
					IsOut = isOut,
				};

				Items.Add(cItem);
				ListaChat.ScrollTo(Items.LastOrDefault(), ScrollToPosition.Start, false);
			}
			// Fire-and-forget: after 100 ms a background task marshals an animated scroll to the
			// last item onto the main thread. This scroll runs after the method has returned.
			_ = Task.Run(async () =>
			{
				await Task.Delay(100);
				Device.BeginInvokeOnMainThread(() => ListaChat.ScrollTo(Items.LastOrDefault(), ScrollToPosition.Start, true));
			});
		}

		/// <summary>
		/// Takes a small, croppable front-camera photo and stores it as the avatar, sending "U" or
		/// "E" according to the account kind. It then reloads the stored avatar bytes from the
		/// employee or user repository into preferences, saves them, and rebuilds Me's image.
		/// Without a camera, an alert is shown and nothing changes.
		/// </summary>
		private async void TomarFoto()
		{
			try
			{
			await CrossMedia.Current.Initialize();

			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
			{
				await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
				return;
			}
			else
			{
				MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
				{
					PhotoSize = PhotoSize.Small,
					DefaultCamera = CameraDevice.Front,
					AllowCropping = true
				});

				// A null file means no photo was returned, and nothing is stored.
				if (file != null)
				{
					MensajesRepository mensajesRepository = new MensajesRepository();
					mensajesRepository.ActualizarAvatarUsuario(App.DPreferencias.Planta, Me.Clave, App.DPreferencias.NumeroEmpleado == 0 ? "U" : "E", file.GetStream());

					if (App.DPreferencias.NumeroEmpleado != 0)
					{
						EmpleadosRepository empleadosRepository = new EmpleadosRepository();
						Empleado empleado = empleadosRepository.GetEmpleado(App.DPreferencias.NumeroEmpleado);
						App.DPreferencias.Avatar = empleado.Avatar;
					}
					else
					{
						UsuariosRepository usuariosRepository = new UsuariosRepository();
						Usuario uDatos = usuariosRepository.GetUsuario(App.DPreferencias.Planta, App.DPreferencias.Usuario);
						App.DPreferencias.Avatar = uDatos.Avatar;
					}
					Constants.GuardarPreferencias();
					Me.ProfileImageSource = ImageSource.FromStream(() => 
					{
						return new MemoryStream(App.DPreferencias.Avatar);
					});
				}
			}
			}
			catch (Exception error)
			{
				Constants.GetError(error);
			}
		}

		/// <summary>
		/// Null or empty text is ignored. Otherwise the message is stored with Estatus "P", Id 0
		/// and the recipient's Tipo, appended locally as an outgoing item without reloading, and
		/// the entry is cleared and refocused.
		/// </summary>
		private void NewMensaje()
		{
			try
			{
				if (!string.IsNullOrEmpty(TMensaje))
				{
					MensajesRepository mensajesRepository = new MensajesRepository();
					Mensaje mensaje = new Mensaje
					{
						Estatus = "P",
						Fecha = new DateTimeOffset(App.Now).DateTime,
						From = Me.Clave,
						Id = 0,
						Planta = App.DPreferencias.Planta,
						To = UsuariosSel.Clave,
						Texto = TMensaje,
						Tipo = UsuariosSel.Tipo,
						Nombre = Me.Name,
					};
					mensajesRepository.Agregar(mensaje);

					ExtChatItem cItem = new ExtChatItem
					{
						Fecha = mensaje.Fecha,
						Text = mensaje.Texto,
						Author = Me,
						Tipo = "T",
						IsIn = false,
						IsOut = true,
					};
					Items.Add(cItem);
					ListaChat.ScrollTo(Items.LastOrDefault(), ScrollToPosition.Start, false);
					TMensaje = string.Empty;

					Focus();
				}
			}
			catch (Exception error)
			{
				Constants.GetError(error);
			}
		}

		/// <summary>
		/// From the conversation, this refreshes the unread counts, shows the list and clears the
		/// selection. From the list, it asks a MenuAnteriorVM main page to refresh its unread count
		/// and pops the modal page without awaiting. Any failure shows the error and closes the
		/// application.
		/// </summary>
		public void Regresar()
		{
			try
			{
				if (IsVibleChat)
				{
					MsgSinLeer();
					IsVibleLista = true;
					UsuariosSel = null;
				}
				else
				{
					if (Application.Current.MainPage.BindingContext is MenuAnteriorVM menu)
						menu?.ActualizarMensajesSinLeer();
					Application.Current.MainPage.Navigation.PopModalAsync();
				}
			}
			catch (Exception error)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await Application.Current.MainPage.DisplayAlert("Error", error.Message, "ok");
					DependencyService.Get<ICloseApplication>().CloseApplication();
				});
			}
		}

		/// <summary>
		/// After the user confirms, this unregisters through IRegister and replaces the main page
		/// with a new Login. Replacing the main page discards the current navigation stack.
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
