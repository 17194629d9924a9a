using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;

/* NO MOVER O ELIMINAR ESTAS LIBRERIAS O ARCHIVOS */
#if false // another program's survey page (BrideLioAzure, Tool, oPreguntasEncuestaBloque): only InitializeComponent and the fields that fit are built
using BrideLioAzure.Datos;
using BrideLioAzure.Datos.Base;
using BrideLioAzure.Datos.Implementaciones;
using BrideLioAzure.Datos.Modelos;
using AbrirUrl;
#endif
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using Telerik.XamarinForms.ConversationalUI;
using Telerik.XamarinForms.Input;
using Xamarin.CommunityToolkit.Helpers;
using Telerik.XamarinForms.Primitives;

using System.Threading.Tasks;
using static Xamarin.Forms.Internals.Profile;

using Xamarin.CommunityToolkit.Helpers;
using Telerik.XamarinForms.Primitives;
using Plugin.Permissions;

using System.Net;
using System.Net.Http;
using System.Xml.Serialization;
using System.Diagnostics.Contracts;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.Internals;
using AvatarView = Xamarin.CommunityToolkit.UI.Views.AvatarView;
using static Xamarin.Forms.AbsoluteLayout;
using Position = Xamarin.Forms.Maps.Position;
using System.Collections.ObjectModel;

namespace BrideLio.Portable
{
    public partial class Encuestas : ContentPage
    {
        #region  VARIABLES
        //Importante -variables
#if false
        private Tool Herramienta = new Tool();
        private oUsuario Usuario = new oUsuario();
        public string Cliente = "";

        private List<oPreguntasEncuestaBloque> tipos = new List<oPreguntasEncuestaBloque>();
        private List<oPreguntasEncuestaBloque> BloqueElegido = new List<oPreguntasEncuestaBloque>();

        private ObservableCollection<oPreguntasEncuestaBloque> preguntasEncuesta = new ObservableCollection<oPreguntasEncuestaBloque>();
#endif

        internal RadTabView tabView;

        bool flagSCT = false;
        bool flagTipo7 = false;
        public int flagtxt1 = 0;
        public int flagtxt2 = 0;
        public int flagtxt3 = 0;
        public int FlagRadio = 0;
        public int FlagParaRadio = 0;
        public int FlagParaRadio1 = 0;

        public Button btnS = new Button();

        int FlagCheck = 0;
        List<string> checksElegidos = new List<string>();
        #endregion
#if false
        public Encuestas()
        {
            InitializeComponent();
            this.BindingContext = new EncuestasViewModel(Navigation, Constantes.configuraciones);
            // The tabs are loaded before the token check is started.
            CargarTabs();
            Herramienta.VerificarToken();
        }
#endif

        /// <summary>
        /// The page is built in code. The footer row height is bound to HFooter on the view model,
        /// and the tab view spans the second and third rows.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("EncuestasPage", this);
            var navHeaderTemplate = CreateHeaderTemplate();
            var navContentTemplate = new ControlTemplate(new TabContentTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate);
            Resources = new ResourceDictionary
            {
                { "navHeaderTemplate", navHeaderTemplate },
                { "navContentTemplate", navContentTemplate }
            };

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BackgroundColor = Color.Transparent;
            BackgroundImageSource = "FondoEn.png";

            var fondo = new Image
            {
                Aspect = Aspect.Fill,
                Source = "FondoEn.png"
            };

            var filaPie = new RowDefinition();
            filaPie.SetBinding(RowDefinition.HeightProperty, new Binding("BindingContext.HFooter", source: this));

            var contenido = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.17, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Star },
                    filaPie
                }
            };

            var imagenEncuestas = new Image
            {
                Margin = new Thickness(0, 0, 0, 0),
                Aspect = Aspect.AspectFit,
                Source = "EncuestasS.png"
            };
            Grid.SetRow(imagenEncuestas, 0);
            Grid.SetRowSpan(imagenEncuestas, 2);
            Grid.SetColumn(imagenEncuestas, 0);
            contenido.Children.Add(imagenEncuestas);

            var encabezado = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.0001, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.08, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.18, GridUnitType.Star) },
                    new ColumnDefinition()
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(encabezado, 0);

            var btnRegresar = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            btnRegresar.SetBinding(ImageButton.CommandProperty, "RegresarCommand");
            btnRegresar.SetBinding(ImageButton.SourceProperty, "SourceRegresar");
            Grid.SetRow(btnRegresar, 1);
            Grid.SetColumn(btnRegresar, 1);
            encabezado.Children.Add(btnRegresar);

            var avatar = new AvatarView
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Color = (Color)Xamarin.Forms.Application.Current.Resources["ColorTema15"]
            };
            avatar.SetBinding(AvatarView.SourceProperty, "Avatar");
            var tapAvatar = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapAvatar.SetBinding(TapGestureRecognizer.CommandProperty, "InformacionCommand");
            avatar.GestureRecognizers.Add(tapAvatar);
            Grid.SetRow(avatar, 1);
            Grid.SetColumn(avatar, 2);
            encabezado.Children.Add(avatar);

            var lblTitulo = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontAttributes = FontAttributes.None,
                FontFamily = "Helvetica",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            lblTitulo.SetBinding(Label.FontSizeProperty, "FSize30");
            lblTitulo.SetBinding(Label.TextProperty, "Titulo");
            lblTitulo.SetDynamicResource(Label.TextColorProperty, "ColorTema17");
            Grid.SetRow(lblTitulo, 1);
            Grid.SetColumn(lblTitulo, 0);
            Grid.SetColumnSpan(lblTitulo, 4);
            encabezado.Children.Add(lblTitulo);

            contenido.Children.Add(encabezado);

            tabView = new RadTabView();
            Grid.SetRow(tabView, 1);
            Grid.SetRowSpan(tabView, 2);
            tabView.SetValue(TabViewUtilities.ItemContentTemplateProperty, navContentTemplate);
            tabView.SetValue(TabViewUtilities.ItemHeaderTemplateProperty, navHeaderTemplate);
            tabView.SetBinding(TabViewUtilities.ItemsSourceProperty, "Tabs");
            tabView.SetBinding(RadTabView.SelectedItemProperty, "Tab", BindingMode.TwoWay);

            var encabezadoTabs = new Telerik.XamarinForms.Primitives.TabViewHeader();
            encabezadoTabs.SetValue(RadToolbarBase<TabViewHeaderItem>.BackgroundColorProperty, Color.Transparent);
            encabezadoTabs.SetDynamicResource(RadToolbarBase<TabViewHeaderItem>.OverflowPopupBackgroundColorProperty, "ColorTema2");
            encabezadoTabs.SetValue(RadToolbarBase<TabViewHeaderItem>.OverflowButtonTemplateProperty, CreateMoreItemsTemplate());
            tabView.SetValue(RadTabView.HeaderProperty, encabezadoTabs);
            contenido.Children.Add(tabView);

            var raiz = new Grid();
            raiz.Children.Add(fondo);
            raiz.Children.Add(contenido);

            Content = raiz;
        }

#if false
        #region --CARGAR--
        private void CargarTabs()
        {
            this.preguntasEncuesta.Clear();
            tipos.Clear();
            // The view model must already be set as the BindingContext, which the constructor does
            // just before this call.
            var Tabs = ((EncuestasViewModel)this.BindingContext).Tabs;
            foreach (var Tab in Tabs)
            {
                // Two separate objects are built from each tab. preguntasEncuesta drives the tab
                // index, and tipos is the list Load reads and filters.
                this.preguntasEncuesta.Add(new oPreguntasEncuestaBloque { Titulo = Tab.Title, BloqueIndex = Tab.BloqueIndex,idEvaluacion = Tab.EvaluacionEmpleado_Evaluar,EvaluacionClonada=Tab.EvaluacionClonada,Confidencial=Tab.Confidencial });
                oPreguntasEncuestaBloque b = new oPreguntasEncuestaBloque { Titulo = Tab.Title, BloqueIndex = Tab.BloqueIndex,idEvaluacion = Tab.EvaluacionEmpleado_Evaluar,EvaluacionClonada=Tab.EvaluacionClonada,Confidencial=Tab.Confidencial };
                tipos.Add(b);
            }

            // When there are no tabs, nothing is loaded and the loading view is never shown.
            if (this.preguntasEncuesta.Count > 0)
            {
                loadingQuestions();
            }
        }

        public void loadingQuestions() 
        {
            this.loadingView.IsVisible = true;
            // loadingView is hidden as soon as Load returns. Since Load returns before the queued
            // build finishes, the spinner can disappear before the questions appear.
            Device.BeginInvokeOnMainThread(async () =>
            {

                // A turnReload of 5 matches neither the value 1 nor the value 10 checked later. A
                // load started from here therefore never runs the redirection pass or the delayed
                // reload.
                await Load(Encuesta, preguntasEncuesta,5);
                loadingView.IsVisible = false;
            });
        }

        private async Task Load(View viewGroup, ObservableCollection<oPreguntasEncuestaBloque> myPreguntas,int turnReload)
        {
            // Task.Run only queues the work on the main thread and then returns, so awaiting it
            // does not wait for the clearing to finish. The clearing runs before the rebuild only
            // because both are queued on the main thread in this order.
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    (viewGroup as Grid).Children.Clear();
                    BloqueElegido.Clear();
                });
            });
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {

                    string errores = "";
                    foreach (var item in this.tipos)
                    {


                        // Only the block whose BloqueIndex equals the BloqueIndex of the selected
                        // tab is drawn. The tab's index goes through ToString and int.Parse before
                        // the comparison. preguntasEncuesta and tipos are filled in the same
                        // order, so tabView.SelectedIndex is used as an index into both lists.
                        if (item.BloqueIndex == int.Parse(this.preguntasEncuesta[tabView.SelectedIndex].BloqueIndex.ToString()))
                        {
                            oPreguntasEncuestaBloque nuevo = new oPreguntasEncuestaBloque();
                            nuevo.Titulo = item.Titulo;
                            nuevo.BloqueIndex = item.BloqueIndex;
                            nuevo.TextoAyuda = item.TextoAyuda;
                            nuevo.idEvaluacion = item.idEvaluacion;
                            nuevo.TextoAyudaEvaluado = item.TextoAyudaEvaluado;
                            nuevo.TextoAyudaEvaluador = item.TextoAyudaEvaluador;
                            nuevo.TextoAyudaFirma = item.TextoAyudaFirma;
                            nuevo.EvaluacionClonada = item.EvaluacionClonada;
                            nuevo.Confidencial = item.Confidencial;
                            foreach (var item1 in item.Preguntas)
                            {
                                Boolean validacion = false;

                                // se puso la condición de que la propiedad esté habilitada
                                if (item1.Opciones[0].mostrarPopUpClonacion == true && item1.HabilitarClonacion == false)
                                {
                                    foreach (var itemE1 in item.Preguntas)
                                    {
                                        if (itemE1.Opciones[0].mostrarPopUpClonacion == false)
                                        {
                                            // int.Parse throws on a valor that is not numeric. The
                                            // lookup by Orden must find a question whose title
                                            // matches. For example, if DesdePregunta is 3 and
                                            // valor is "3", the clone is kept; if valor is "4", it
                                            // is dropped.
                                            if (item1.Titulo == itemE1.Titulo &&//Si es el mismo titulo de la pregunta.
                                                                                           item.DesdePregunta == int.Parse(item1.Opciones[0].valor) &&//y el valor es la de comienzo.
                                                                                           item.Preguntas.FirstOrDefault(n => n.Orden == itemE1.Orden) != null &&//Que es igual al orden de pregunta
                                                                                           item.Preguntas.FirstOrDefault(n => n.Orden == itemE1.Orden).Titulo == itemE1.Titulo)//que tenga en esa posicion el mismo titulo
                                            {
                                                validacion = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Questions that are not marked for the clone pop-up are
                                    // always kept.
                                    if (item1.Opciones[0].mostrarPopUpClonacion == false)
                                    {
                                        validacion = true;
                                    }
                                }

                                if (validacion)
                                {
                                    //Se saca de la coordinación con el código anterior para evitar los cascarones vacíos.
                                    var viewBloque = new oPreguntaClase();
                                    // For "residencial", a hidden question leaves viewBloque
                                    // unfilled, but the view for it is still built below.
                                    if (!this.Cliente.ToLower().Equals("residencial"))
                                    {
                                        viewBloque.Subtitulo = "Obligatoria";
                                        viewBloque.FuncionClick = DatosOpcion.click;
                                        try
                                        {
                                            viewBloque.ComentariosEvaluador = item1.ComentarioEvaluador;
                                        }
                                        catch (Exception e)
                                        {
                                            Herramienta.guardarLog(e.Message);
                                        }
                                        try
                                        {
                                            viewBloque.ComentariosEvaluado = item1.ComentarioEvaluado;
                                        }
                                        catch (Exception e)
                                        {
                                            Herramienta.guardarLog(e.Message);
                                        }
                                        viewBloque.PreguntaId = item1.ID.ToString();
                                        viewBloque.Mensaje = item1.Titulo;
                                        viewBloque.Tipo = item1.Tipo;
                                        viewBloque.Habilitar = item1.Habilitar;
                                        viewBloque.HabilitarClonacion = item1.HabilitarClonacion;
                                        viewBloque.Indice = item.BloqueIndex;

                                        viewBloque.RedirectURL = item1.RedirectURL;
                                        viewBloque.RedirectBloque = item1.RedirectBloque;
                                    }
                                    else
                                    {
                                        if (item1.Visible == true)
                                        {
                                            viewBloque.Subtitulo = "Obligatoria";
                                            viewBloque.FuncionClick = DatosOpcion.click;
                                            try
                                            {
                                                viewBloque.ComentariosEvaluador = item1.ComentarioEvaluador;
                                            }
                                            catch (Exception e)
                                            {
                                                Herramienta.guardarLog(e.Message);
                                            }
                                            try
                                            {
                                                viewBloque.ComentariosEvaluado = item1.ComentarioEvaluado;
                                            }
                                            catch (Exception e)
                                            {
                                                Herramienta.guardarLog(e.Message);
                                            }
                                            viewBloque.PreguntaId = item1.ID.ToString();
                                            viewBloque.Mensaje = item1.Titulo;
                                            viewBloque.Tipo = item1.Tipo;
                                            viewBloque.Habilitar = item1.Habilitar;
                                            viewBloque.HabilitarClonacion = item1.HabilitarClonacion;
                                            viewBloque.Indice = item.BloqueIndex;

                                            viewBloque.RedirectURL = item1.RedirectURL;
                                            viewBloque.RedirectBloque = item1.RedirectBloque;
                                        }
                                    }

                                    View view = new View();

                                    var separator = new BoxView();
   
                                    separator.SetValue(Grid.RowProperty, 2);
                                    separator.SetValue(Grid.RowSpanProperty, 1);
                                    separator.SetValue(Grid.ColumnProperty, 0);
                                    separator.HorizontalOptions = LayoutOptions.FillAndExpand;
                                    separator.VerticalOptions = LayoutOptions.Fill;
                                    separator.HeightRequest = 1;
                                    separator.Color = Color.FromHex("#00000000");

                                    if (this.Cliente.ToLower().Equals("zentator"))
                                    {
                                        if (Device.RuntimePlatform == Device.Android)
                                        { separator.Margin = new Thickness(5, 5, 5, 5); }
                                        if (Device.RuntimePlatform == Device.iOS)
                                        { separator.Margin = new Thickness(30, -5, 30, 15); }
                                    }
                                    else if (this.Cliente.ToLower().Equals("residencial"))
                                    {
                                        if (Device.RuntimePlatform == Device.Android)
                                        { separator.Margin = new Thickness(5, 5, 5, 5); }
                                        if (Device.RuntimePlatform == Device.iOS)
                                        { separator.Margin = new Thickness(40, 5, 60, 10); }
                                    }
                                    else if (this.Cliente.ToLower().Equals("coordinacion"))
                                    {
                                        if (Device.RuntimePlatform == Device.Android)
                                        { separator.Margin = new Thickness(5, 5, 5, 15); }
                                        if (Device.RuntimePlatform == Device.iOS)
                                        { separator.Margin = new Thickness((viewBloque.Mensaje.Length <= 152 ? 35 : 30), 5, (viewBloque.Mensaje.Length <= 152 ? 35 : 30), 15); }
                                    }

                                    // Types 1 to 8 each have their own view. Any other type falls
                                    // back to the type 1 view, created with 1 instead of 0.
                                    switch (item1.Tipo)
                                    {
                                        case 1: 
                                            view = new oPreguntaType1();
                                            (view as oPreguntaType1).Crear(viewBloque, 0, this, ref viewGroup);
                                            break;
                                        case 2: 
                                            view = new oPreguntaType2();
                                            (view as oPreguntaType2).Crear(viewBloque, item1, this, ref viewGroup);
                                            break;
                                        case 3: 
                                            view = new oPreguntaType3();
                                            (view as oPreguntaType3).Crear(viewBloque, item1, this, ref viewGroup, item.idEvaluacion);
                                            break;
                                        case 4: 
                                            view = new oPreguntaType4();
                                            (view as oPreguntaType4).Crear(viewBloque, item1, this, ref viewGroup);
                                            break;
                                        case 5: 
                                            view = new oPreguntaType5();
                                            (view as oPreguntaType5).Crear(viewBloque, item1, this, ref viewGroup, item.Preguntas);
                                            break;
                                        case 6: 
                                            view = new oPreguntaType6();
                                            (view as oPreguntaType6).Crear(viewBloque, item1, this, ref viewGroup);
                                            break;
                                        case 7: 
                                            view = new oPreguntaType7();
                                            //Tickets Infinitos
                                            if (tipos[tabView.SelectedIndex].Confidencial == true)
                                            {
                                                // On a confidential tab, a type 7 question is always
                                                // drawn read-only, whatever its own Habilitar value.
                                                viewBloque.Habilitar = false;
                                                (view as oPreguntaType7).Crear(viewBloque, item1, this, ref viewGroup, tipos[tabView.SelectedIndex].Confidencial);
                                            }
                                            else
                                            {
                                                (view as oPreguntaType7).Crear(viewBloque, item1, this, ref viewGroup, tipos[tabView.SelectedIndex].Confidencial);
                                            }
                                            break;
                                        case 8: 
                                            view = new oPreguntaType8();
                                            (view as oPreguntaType8).Crear(viewBloque, item1, this, ref viewGroup);
                                            break;
                                        default: 
                                            view = new oPreguntaType1();
                                            (view as oPreguntaType1).Crear(viewBloque, 1, this, ref viewGroup);
                                            break;
                                    }
                                    
                                    // Only a first pass with turnReload 1 rebuilds the linked
                                    // activity lists. Load then reloads with 10 after two seconds
                                    // (see below).
                                    if (turnReload == 1)
                                    {
                                        LoadRedirection(item1.Tipo.ToString(), item1.Opciones[0].mostrarPopUpClonacion.ToString(), item1.Titulo, ref viewGroup);
                                    }

                                    // For "residencial", question visibility follows
                                    // viewBloque.Visible. Every other client keeps it visible.
                                    view.IsVisible = (this.Cliente.ToLower().Equals("residencial") ? viewBloque.Visible : true);

                                    (viewGroup as Grid).Children.Add(view);

                                    // Swaps the first row height for each question. Required
                                    // questions get 150 on iOS and 220 on Android; optional ones
                                    // get 140 on iOS and 210 on Android.
                                    if ((viewGroup as Grid).RowDefinitions.Count > 0) (viewGroup as Grid).RowDefinitions.RemoveAt(0);
                                    if (viewBloque.Opcional == false)
                                    {
                                        (viewGroup as Grid).RowDefinitions.Insert(0, new RowDefinition { Height = Device.RuntimePlatform == Device.iOS ? 150 : 220 });
                                    }
                                    else
                                    {
                                        (viewGroup as Grid).RowDefinitions.Insert(0, new RowDefinition { Height = Device.RuntimePlatform == Device.iOS ? 140 : 210 });
                                    }

                                    // For clients other than "residencial", every enabled question
                                    // that is not type 7 disables the finish button and clears
                                    // flagTipo7. A type 7 question on a confidential tab sets the
                                    // flag.
                                    if (!this.Cliente.ToLower().Equals("residencial"))
                                    {
                                        //Tickets Infinitos
                                        if (item1.Tipo == 7 && tipos[tabView.SelectedIndex].Confidencial == true)
                                        {
                                            flagTipo7 = true;
                                        }
                                        else if (item1.Tipo != 7)
                                        {
                                            if (item1.Habilitar == true)
                                            {
                                                btnS.IsEnabled = false;
                                                flagTipo7 = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For "residencial", only flagSCT is set, and the finish
                                        // button is left unchanged.
                                        flagSCT = true;

                                    }

                                    nuevo.Preguntas.Add(item1);
                                    
                                    (viewGroup as Grid).Children.Add(separator);
                                }
                            }
                            BloqueElegido.Add(nuevo);


                            // Stops after the first matching block, so at most one block is drawn
                            // per load. Blocks with the same BloqueIndex that come later are never
                            // reached.
                            break;
                        }
                        else
                        {
                            isFlagEnable = false;
                        }//Link pregunta para el parche
                        // Because of the break above, this check runs only for blocks that come
                        // before the selected one. The patch link therefore ends up in the state
                        // set by the last of those blocks. If the selected block is first in
                        // tipos, the link keeps whatever state it had before.
                        if (!item.Preguntas.Any(n => n.Titulo == "Link parche"))
                        {
                            ocultarLink();
                        }
                        else
                        {
                            mostrarLink();
                        }
                    }
                    

                    // When turnReload is 1, Load waits 2000 ms and then calls itself with 10. The
                    // 10 pass runs the finish-button check below, so a redirection pass causes two
                    // full builds.
                    if (turnReload == 1)
                    {
                        await Task.Delay(2000);
                        await Load(Encuesta, preguntasEncuesta,10);
                    }

                    if (turnReload == 10)
                    {
                        await Task.Delay(1000);
                        //Firma Tickets Infinitos
                        View viewBloque = new View();
                        // Takes the second-to-last child of the container. This needs at least two
                        // children, which means at least one drawn question followed by its
                        // separator.
                        viewBloque = (viewGroup as Grid).Children[(viewGroup as Grid).Children.Count - 2];
                        oPreguntaType7 pregType7 = viewBloque as oPreguntaType7;
                        // The finish button is re-enabled only if the last question that set
                        // flagTipo7 was a type 7 question on a confidential tab.
                        if (flagTipo7 == true)
                        {
                            btnS.IsEnabled = true;
                        }
                    }
                });
            });

            // This short delay gives the queued main-thread work time to start. It does not wait
            // for that work to complete, so Load can return while the questions are still being
            // built.
            await Task.Delay(360);
        }

        /// <summary>
        /// Runs only for type 5 questions whose first option asks for the clone pop-up. The
        /// question title and the current tab decide which container is searched and which table is
        /// rebuilt.
        /// </summary>
        public void LoadRedirection(string Tipo, string isClone, string Title, ref View viewGroup)
        {
            if (Tipo == "5" && isClone == "True")
            {
                View mainViewGroup = new View();
                View bigViewGroup = new View();
                string PageType = "";

                switch (Title)
                {
                    case "Actividades a Realizar":
                        // For the same title, the container and table can differ from one tab
                        // number to another. Tabs that are not listed leave bigViewGroup as an
                        // empty placeholder.
                        if (this.BindingContext is EncuestasViewModel Encuesta && Encuesta.Tab.HasValue)
                        {
                            if (Encuesta.Tab == 3)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");

                                PageType = "relativeAct";
                            }
                            else if (Encuesta.Tab == 4)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "planCarreraSel");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table2");
                            }
                        }
                        break;
                    case "Actividades Relevantes":
                        if (this.BindingContext is EncuestasViewModel Encuesta1 && Encuesta1.Tab.HasValue)
                        {
                            if (Encuesta1.Tab == 2)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                                PageType = "accionesAlc";
                            }
                            else if (Encuesta1.Tab == 4)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "planCarreraSel");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table2");
                            }
                        }
                        break;
                    case "Actividades a realizar 'Completar'":
                        this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                        this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table3");
                        PageType = "Completar";
                        break;
                    case "Postura Vs. Responsabilidades":
                        if (this.BindingContext is EncuestasViewModel Encuesta2 && Encuesta2.Tab.HasValue)
                        {
                            if (Encuesta2.Tab == 2)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                            }
                            else if (Encuesta2.Tab == 4)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table2");

                                PageType = "postVsRes";
                            }
                        }
                        break;
                    case "Balance Vida/Trabajo":
                        this.BuscandoElemento(viewGroup, ref mainViewGroup, "balanceVidaTrabajo");
                        this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                        PageType = "balVidTra";
                        break;
                    case "Incidentes críticos:":
                        if (this.BindingContext is EncuestasViewModel Encuesta3 && Encuesta3.Tab.HasValue)
                        {
                            if (Encuesta3.Tab == 2)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "planCarreraSel");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                                PageType = "incidentesCriticos";
                            }
                            else if (Encuesta3.Tab == 3)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "conductasObservadas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table3");
                            }
                        }
                        break;
                    case "Actividades de alto impacto":
                        if (this.BindingContext is EncuestasViewModel Encuesta4 && Encuesta4.Tab.HasValue)
                        {
                            if (Encuesta4.Tab == 1)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                                PageType = "actividadesAltImp";
                            }
                            else if (Encuesta4.Tab == 3)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "planCarreraSel");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table2");
                            }
                        }
                        break;
                    case "Conductas esperadas":
                        if (this.BindingContext is EncuestasViewModel Encuesta5 && Encuesta5.Tab.HasValue)
                        {
                            if (Encuesta5.Tab == 1)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                                PageType = "conductasEsp";
                            }
                            else if (Encuesta5.Tab == 3)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "planCarreraSel");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table2");
                            }
                        }
                        break;
                    case "Conductas a reforzar":
                        if (this.BindingContext is EncuestasViewModel Encuesta6 && Encuesta6.Tab.HasValue)
                        {
                            if (Encuesta6.Tab == 1)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                                PageType = "conductasReforzar";
                            }
                            else if (Encuesta6.Tab == 3)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "planCarreraSel");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table2");
                            }
                        }
                        break;
                    case "Conductas críticas":
                        this.BuscandoElemento(viewGroup, ref mainViewGroup, "conductasCriticas");
                        this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                        PageType = "Criticas";
                        break;
                    case "Cargo y Actividades Relevantes 2019":
                        if (this.BindingContext is EncuestasViewModel Encuesta7 && Encuesta7.Tab.HasValue)
                        {
                            if (Encuesta7.Tab == 2)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "actividadesAlternativas");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table1");
                                PageType = "cargoActRel2019";
                            }
                            else if (Encuesta7.Tab == 4)
                            {
                                this.BuscandoElemento(viewGroup, ref mainViewGroup, "planCarreraSel");
                                this.BuscandoElemento(mainViewGroup, ref bigViewGroup, "table2");
                            }
                        }
                        break;
                    default:
                        break;

                }

                // FlexLayout.SetGrow lets a flex table take up the remaining space before its
                // children are rebuilt.
                if (bigViewGroup is FlexLayout g)
                {
                    FlexLayout.SetGrow(g, 1);
                }

                // If nothing was found, bigViewGroup is a plain View, and ReloadView does nothing
                // with it.
                this.ReloadView(bigViewGroup);


                // This path requires a Grid with at least three Grid children, each having enough
                // row definitions for the index used.
                if (PageType == "accionesAlc")
                {
                    ((bigViewGroup as Grid).Children[0] as Grid).RowDefinitions[0].Height = new GridLength(0, GridUnitType.Absolute);
                    ((bigViewGroup as Grid).Children[1] as Grid).RowDefinitions[1].Height = new GridLength(0, GridUnitType.Absolute);
                    ((bigViewGroup as Grid).Children[2] as Grid).RowDefinitions[2].Height = new GridLength(0, GridUnitType.Absolute);

                }

            }
        }

        /// <summary>
        /// Depth-first search by ClassId. The first match wins, and savedViewGroup is left
        /// unchanged when nothing matches. In the Grid branch, a null name never matches.
        /// </summary>
        public void BuscandoElemento(View mainViewGroup, ref View savedViewGroup, string name)
        {
            if (mainViewGroup is Grid)
            {
                foreach (var child in (mainViewGroup as Grid).Children)
                {
                    if (child.ClassId == name && child.ClassId != null)
                    {
                        savedViewGroup = child;
                        break;
                    }
                    else if (child.ClassId != name && child is Grid)
                    {
                        // The placeholder has no ClassId, so if the nested search finds nothing,
                        // the name check below fails and the loop goes on.
                        View SearchGroup = new View();

                        this.BuscandoElemento(child, ref SearchGroup, name);

                        if (SearchGroup.ClassId == name)
                        {
                            savedViewGroup = SearchGroup;
                            break;
                        }
                    }
                }
            }
            else if (mainViewGroup is FlexLayout)
            {
                foreach (var child in (mainViewGroup as FlexLayout).Children)
                {
                    if (child.ClassId == name)
                    {
                        savedViewGroup = child;
                        break;
                    }
                    else if (child.ClassId != name && child is FlexLayout)
                    {
                        View SearchGroup = new View();

                        this.BuscandoElemento(child, ref SearchGroup, name);

                        if (SearchGroup.ClassId == name)
                        {
                            savedViewGroup = SearchGroup;
                            break;
                        }
                    }
                    else if (child.ClassId != name && child is Grid)
                    {
                        View SearchGroup = new View();

                        this.BuscandoElemento(child, ref SearchGroup, name);

                        if (SearchGroup.ClassId == name)
                        {
                            savedViewGroup = SearchGroup;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a table from the first block marked isRelevant, adding one row per option of
        /// each of its type 3 questions. A FlexLayout gets pickers and a Grid gets checkboxes. If
        /// no block is marked relevant, the table is still cleared but left empty.
        /// </summary>
        public void ReloadView(View viewGroup)
        {
            if (viewGroup is FlexLayout)
            {
                string controlName = (viewGroup as FlexLayout).ClassId;
                (viewGroup as FlexLayout).Children.Clear();
                if (tipos.Any(n => n.isRelevant == true))
                {
                    List<MultiPicker> mpActivities = new List<MultiPicker>();
                    foreach (var pregunta in tipos.FirstOrDefault(n => n.isRelevant == true).Preguntas)
                    {
                        if (pregunta.Tipo == 3)
                        {
                            foreach (var opciones in pregunta.Opciones)
                            {
                                mpActivities.Add(new MultiPicker
                                {
                                    Title = opciones.descripcion,
                                    TitleColor = Color.Black,
                                    TextColor = Color.Transparent,
                                    FontSize = Device.RuntimePlatform == Device.Android ? 17 : 15,
                                    ItemDisplayBinding = new Binding("DescriptionResultado"),
                                    ItemsSource = new List<oCombo>
                                    {
                                        new oCombo
                                        {
                                            // The codes run 0 for pending, 1 for yes and 2 for no.
                                            // For "alnorix", the yes and no labels read as trained
                                            // and not trained.
                                            Codigo = "0",
                                            Descripcion = "Pendiente"
                                        },
                                        new oCombo
                                        {
                                            Codigo = "1",
                                            Descripcion = Cliente.ToLower() == "alnorix" ? "Capacitado" : "Sí"
                                        },
                                        new oCombo
                                        {
                                            Codigo = "2",
                                            Descripcion = Cliente.ToLower() == "alnorix" ? "No Capacitado" : "No"
                                        }
                                    },
                                    BackgroundColor = Color.Transparent,
                                    BindingContext = opciones,
                                    HorizontalOptions = LayoutOptions.Start,
                                    WidthRequest = -1
                                });
                            }
                        }
                    }

                    foreach (var item in mpActivities)
                    {
                        Frame f2 = new Frame
                        {
                            Padding = 0,
                            BackgroundColor = Color.FromHex("#FFF"),
                            CornerRadius = 30,
                            HorizontalOptions = LayoutOptions.Start
                        };
                        Label l1 = new Label
                        {
                            Text = "",
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            TextColor = Color.FromHex("#1B9EC3"),
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 16
                        };
                        l1.SetBinding(Label.TextProperty, new Binding
                        {
                            Path = "BindingContext.DescriptionResultado",
                            Source = item
                        });

                        Image i2 = new Image
                        {
                            Aspect = Aspect.AspectFit,
                            Source = "Expand.png",
                            HeightRequest = 16,
                            WidthRequest = 12,
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };

                        Grid g3 = new Grid
                        {
                            HeightRequest = 38,
                            Padding = new Thickness(20, 0, 20, 0)
                        };

                        g3.Children.Add(l1);
                        g3.Children.Add(i2);
                        g3.Children.Add(item);
                        // Only these two clients get the picker inside the frame. For other
                        // clients an empty frame is added.
                        if (Cliente.ToLower() == "zentator" || Cliente.ToLower() == "coordinacion")
                        {
                            f2.Content = g3;
                        }

                        (viewGroup as FlexLayout).Children.Add(f2);
                    }
                }
            }

            if (viewGroup is Grid)
            {
                string controlName = (viewGroup as Grid).ClassId;
                (viewGroup as Grid).Children.Clear();
                if (tipos.Any(n => n.isRelevant == true))
                {
                    List<CheckBox> chkActivities = new List<CheckBox>();
                    foreach (var pregunta in tipos.FirstOrDefault(n => n.isRelevant == true).Preguntas)
                    {
                        if (pregunta.Tipo == 3)
                        {
                            foreach (var opciones in pregunta.Opciones)
                            {
                                Label l = new Label
                                {
                                    Text = opciones.descripcion,
                                    TextColor = Color.FromHex("#FFF"),
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalTextAlignment = TextAlignment.Start,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    Margin = new Thickness(Device.RuntimePlatform == Device.Android ? 0 : -1, 0, 0, 0),
                                    LineBreakMode = LineBreakMode.CharacterWrap,
                                    FontSize = Device.RuntimePlatform == Device.Android ? 17 : 15,
                                    FontFamily = Cliente.ToLower() == "alnorix" ? "Arial" : ""
                                };

                                // The starting checked state comes from the option's selected
                                // value. For "coordinacion" the checkbox is hidden.
                                chkActivities.Add(new CheckBox
                                {
                                    IsChecked = Functions.parseBool(opciones.selected),
                                    VerticalOptions = LayoutOptions.Center,
                                    HeightRequest = 60,//60
                                    IsVisible = Cliente.ToLower() == "coordinacion" ? false : true,
                                    WidthRequest = -1,
                                    Color = Color.FromHex("#6FB40A"),
                                    BindingContext = opciones
                                });
                                Grid g2 = new Grid
                                {
                                    RowSpacing = 0,
                                    ColumnSpacing = 0,
                                    ColumnDefinitions =
                                    {
                                        new ColumnDefinition { Width = GridLength.Star },
                                        new ColumnDefinition { Width = 65 }
                                    },
                                    RowDefinitions =
                                {
                                    new RowDefinition { Height = 60 }
                                }
                                };
                                g2.Children.Add(l, 0, 0);//l, 0, 0 
                                g2.Children.Add(chkActivities.Last(), 1, 0);//chk, 1, 0

                                Grid g = new Grid
                                {
                                    RowSpacing = 0,
                                    ColumnSpacing = 0,
                                    RowDefinitions =
                                {
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = 2 }
                                },
                                    ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star }
                                },
                                    HeightRequest = 61,
                                    BindingContext = opciones,
                                    HorizontalOptions = Device.RuntimePlatform == Device.Android ? LayoutOptions.Center : LayoutOptions.Start
                                };

                                g.Children.Add(g2, 0, 0);
                                if (Cliente.ToLower() == "zentator" || Cliente.ToLower() == "coordinacion")
                                {
                                    // The 2-unit divider row is drawn only for these two clients,
                                    // with a different color for each.
                                    g.Children.Add(new BoxView { BackgroundColor = Color.FromHex(Cliente.ToLower() == "zentator" ? "#27272C" : "#6FB40A"), Margin = new Thickness(10, 0, 10, 0) }, 0, 1);
                                }

                                (viewGroup as Grid).Children.Add(g);
                            }
                        }
                    }

                    // Puts back the ClassId read before clearing, so later searches can still find
                    // this table by name.
                    if (controlName != null) (viewGroup as Grid).ClassId = controlName;
                }
            }
        }
        #endregion
        private bool flagcheckSelected = false;
        #region -- METODOS --


        /// <summary>
        /// Posts notification data for types "N" and "E" only. Any other type builds an empty body,
        /// and nothing is sent.
        /// </summary>
        public async Task EnviarCorreo(Object Item, string Tipo)
        {
            //Mando a llamar el servicio post
            try
            {
                var myStringContent = "";
                if (Tipo == "N" || Tipo == "E")
                { myStringContent = await Herramienta.AsignarNotificaciones(Item, Tipo); }
                else
                {
                    myStringContent = "";
                }
                var client = new HttpClient();
                client.MaxResponseContentBufferSize = 999999999;
                // Content-Type is a content header, so Add would reject it on the request headers.
                // It is added without validation here, and the StringContent below also sets it.
                client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
                // Reads the bearer token from the application property "Cliente". If that key is
                // missing, an exception is thrown, caught below, and Constantes.status is set to
                // 0.
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Xamarin.Forms.Application.Current.Properties["Cliente"].ToString());
                if (myStringContent != "")
                {
                    HttpContent httpContent = new StringContent(myStringContent, Encoding.UTF8, "application/json");
                    Uri url = new Uri(Constantes.Url + Constantes.ManagerNotificaciones);
                    var response = await client.PostAsync(url, httpContent);
                    // A failed status only writes the response body to debug output. Nothing is
                    // retried, and the caller is not told.
                    if (response.IsSuccessStatusCode)
                    {
                    }
                    else
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        Debug.Write(content);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while building or sending the request sets Constantes.status to 0
                // and logs the message.
                Constantes.status = 0;
                Debug.Write("Error: " + e.Message);
                Herramienta.guardarLog(e.Message);
            }
        }

        #endregion

        #region -- METODOS Reglas Telmezo
        /// <summary>
        /// Errors are logged rather than thrown so that drawing the questions goes on when the
        /// patch link stack cannot be updated.
        /// </summary>
        public void ocultarLink()
        {
            try
            {
                StackLinkParche.IsVisible = false;
            }
            catch (Exception e)
            {
                Herramienta.guardarLog(e.Message);
            }
        }
        public void mostrarLink()
        {
            try
            {
                StackLinkParche.IsVisible = true;
            }
            catch (Exception e)
            {
                Herramienta.guardarLog(e.Message);
            }
        }
        #endregion
#endif
    }
}
