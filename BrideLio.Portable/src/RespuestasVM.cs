/*
 * View model for a page where the user answers one survey. The constructor saves the current
 * screen name to preferences, loads the survey's questions with colors and any stored answers, and
 * scales font sizes to the screen area. Enviar checks that every question is answered, asks for
 * confirmation, stores one Respuesta per question, and then closes the page through Regresar. When
 * the survey's Aprobacion is "S", a Comprobante page is opened as a modal after closing.
 * Exceptions in the constructor, Actualizar, saving and Regresar go to GetError and are not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using LansaNo.Xamarin.Essentials.Tools;
using Telerik.XamarinForms.Common;

namespace BrideLio.Portable
{
    public class RespuestasVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Each read of this property creates a new ImageSource, and its factory wraps the
        /// preference byte array in a new MemoryStream each time the image loads.
        /// </summary>
        public ImageSource SourceLogo => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.LogoBlanco));
        public ImageSource SourceRegresar => ImageSource.FromStream(() => new MemoryStream(App.DPreferencias.Regresar));

        /// <summary>
        /// Regresar runs this before it pops the modal page, so the caller can refresh itself
        /// first.
        /// </summary>
        public Action CallBack { get; set; }
        public Command RegresarCommand { get; set; }
        public Command InformacionCommand { get; } = new Command(Informacion.Abrir);
        public Command EnviarCommand { get; set; }

        Encuesta encuestaSel;
        public Encuesta EncuestaSel
        {
            get => encuestaSel;
            set
            {
                encuestaSel = value;
                OnPropertyChanged("EncuestaSel");
            }
        }

        ObservableCollection<Pregunta> preguntas;
        public ObservableCollection<Pregunta> Preguntas
        {
            get => preguntas;
            set
            {
                preguntas = value;
                OnPropertyChanged("Preguntas");
            }
        }

        string titulo;
        public string Titulo
        {
            get => titulo;
            set
            {
                titulo = value;
                OnPropertyChanged("Titulo");
            }
        }

        double sizeBody;
        public double SizeBody
        {
            get
            {
                return sizeBody;
            }
            set
            {
                sizeBody = value;
                OnPropertyChanged("SizeBody");
            }
        }

        double sizeSmall;
        public double SizeSmall
        {
            get
            {
                return sizeSmall;
            }
            set
            {
                sizeSmall = value;
                OnPropertyChanged("SizeSmall");
            }
        }

        double sizeTitle;
        public double SizeTitle
        {
            get
            {
                return sizeTitle;
            }
            set
            {
                sizeTitle = value;
                OnPropertyChanged("SizeTitle");
            }
        }

        double sizeSubtitle;
        public double SizeSubtitle
        {
            get
            {
                return sizeSubtitle;
            }
            set
            {
                sizeSubtitle = value;
                OnPropertyChanged("SizeSubtitle");
            }
        }

        double size13;
        public double Size13
        {
            get
            {
                return size13;
            }
            set
            {
                size13 = value;
                OnPropertyChanged("Size13");
            }
        }

        double fSize19;
        public double FSize19
        {
            get
            {
                return fSize19;
            }
            set
            {
                fSize19 = value;
                OnPropertyChanged("FSize19");
            }
        }

        /// <summary>
        /// Holds only entries whose Codigo parses as an int (filtered in Actualizar); they are used
        /// in turn to color the questions.
        /// </summary>
        List<Parametro> ColorN { get; set; }

        /// <summary>
        /// The default footer row is 0.47 star; the constructor replaces it with the CONFIG/FHeight
        /// parameter when that parameter qualifies.
        /// </summary>
        GridLength hFooter = new GridLength(0.47, GridUnitType.Star);
        public GridLength HFooter
        {
            get => hFooter;
            set
            {
                hFooter = value;
                OnPropertyChanged("HFooter");
            }
        }

        /// <summary>
        /// Uses "Avatar.png" when the preference name is null, empty or whitespace.
        /// </summary>
        string avatar = string.IsNullOrWhiteSpace(App.DPreferencias.NombreAvatar) ? "Avatar.png" : App.DPreferencias.NombreAvatar;
        public string Avatar { get => avatar; set { avatar = value; OnPropertyChanged("Avatar"); } }

        public RespuestasVM(Encuesta encuestaS)
        {
            try
            {
                App.DPreferencias.UOpcion = "RespuestasVM";
                Constants.GuardarPreferencias();

                // EncuestaSel must be set before Actualizar runs, because Actualizar reads its
                // Planta and ID.
                EncuestaSel = encuestaS;
                Actualizar();

                RegresarCommand = new Command(Regresar);
                EnviarCommand = new Command(Enviar);

                // The scale factor is screen area divided by 288000, kept between 0.75 and 1.6.
                // For 720×400 the area is 288000, so the factor is 1.0 and SizeBody is 16. For
                // 1080×1920 the result is 7.2, which is capped at 1.6, so SizeBody is 25.6.
                double sizes = ((App.ScreenHeight) * App.ScreenWidth) / 288000d;
                if (sizes < 0.75) sizes = 0.75;
                if (sizes > 1.6) sizes = 1.6;

                SizeBody = sizes * 16;
                SizeSmall = sizes * 11.5;
                SizeTitle = sizes * 24;
                SizeSubtitle = sizes * 15;

                Size13 = sizes * 13;
                FSize19 = sizes * 19;

                ParametrosRepository repository = new ParametrosRepository();
                var parametro = repository.GetParametro(App.DPreferencias.Planta, "CONFIG", "FHeight");
                // The parameter needs a non-blank Codigo and a Parametro3 of zero or more;
                // otherwise the 0.47 star default stays.
                if (parametro != null && !string.IsNullOrWhiteSpace(parametro.Codigo) && parametro.Parametro3 >= 0)
                {
                    HFooter = new GridLength(parametro.Parametro3, GridUnitType.Star);
                }
            }
            catch (Exception ex)
            {
                ex.GetError();
            }
        }

        /// <summary>
        /// Rebuilds Preguntas from the repository, numbers and colors each question, then merges
        /// this user's stored answers for the current date (App.Now).
        /// </summary>
        void Actualizar()
        {
            try
            {
                ParametrosRepository repository = new ParametrosRepository();
                ColorN = repository.GetParametro(App.DPreferencias.Planta, "ColorN");
                ColorN = ColorN.Where(i => int.TryParse(i.Codigo, out _)).ToList();
                PreguntasRepository respositorioPreguntas = new PreguntasRepository();
                RespuestaRepository respuestaRepository = new RespuestaRepository();
                // The user key is NumeroEmpleado as text, or Usuario when NumeroEmpleado is 0.
                // Enviar builds the key the same way, so saved answers are found again here.
                var respuestas = respuestaRepository.GetRespuestas(EncuestaSel.Planta, EncuestaSel.ID, App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(), App.Now);
                Preguntas = new ObservableCollection<Pregunta>(respositorioPreguntas.GetPreguntas(EncuestaSel.Planta, EncuestaSel.ID));
                int count = 1;
                int indiceColor = 0;
                foreach (var item in Preguntas)
                {
                    // Numbers start at 1 and follow the order the repository returns.
                    item.No = count++;
                    try
                    {
                        // Colors cycle through ColorN. With 3 entries, questions 1 to 4 get
                        // entries 0, 1, 2 and 0. If ColorN is empty, the indexer throws, the empty
                        // catch swallows it, and the question keeps its existing colors.
                        var color = ColorN[indiceColor++];
                        item.TColor = color.Parametro1.ToColor();
                        item.TColor2 = color.Parametro2.ToColor();
                        if (indiceColor >= ColorN.Count) indiceColor = 0;
                    }
                    catch { }
                    // Rows alternate background colors: even numbers use ColorTema19 and odd
                    // numbers use ColorTema20.
                    item.BColor = item.No % 2 == 0 ? (Color)App.Diccionario["ColorTema19"] : (Color)App.Diccionario["ColorTema20"];
                }
                foreach (var pregunta in Preguntas)
                {
                    // A stored answer matches on survey ID and question ID. A match disables the
                    // question and copies the saved values so they display read-only. Questions
                    // with no match stay editable.
                    Respuesta respuesta = respuestas.FirstOrDefault(i => i.ID == pregunta.IDEncuesta && i.IDPregunta == pregunta.ID);
                    if (respuesta != null)
                    {
                        pregunta.IsEnabled = false;
                        pregunta.RespuestaAbierta = respuesta.RespuestaAbierta;
                        pregunta.RespuestaMultiple1 = respuesta.RespuestaMultiple1;
                        pregunta.RespuestaMultiple2 = respuesta.RespuestaMultiple2;
                        pregunta.RespuestaMultiple3 = respuesta.RespuestaMultiple3;
                        pregunta.RespuestaMultiple4 = respuesta.RespuestaMultiple4;
                    }
                    else pregunta.IsEnabled = true;
                }
            }
            catch(Exception ex)
            {
                ex.GetError();
            }
        }

        /// <summary>
        /// This is async void, driven by EnviarCommand. Nothing is saved unless every question is
        /// answered and the user confirms.
        /// </summary>
        async void Enviar()
        {
            if (Preguntas == null) return;
            // A question counts as unanswered if it is open-ended with blank text, or
            // multiple-choice with none of the four options set. A question with neither flag is
            // never counted.
            var PreguntasSinContestar = Preguntas.Where(i => (i.EsRespuestaAbierta && string.IsNullOrWhiteSpace(i.RespuestaAbierta)) || (i.EsRespuestaMultiple && !i.RespuestaMultiple1 && !i.RespuestaMultiple2 && !i.RespuestaMultiple3 && !i.RespuestaMultiple4));
            if (PreguntasSinContestar.Count() > 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alto", "Favor de contestar todas las preguntas.", "ok");
            }
            else
            {
                bool rslt = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Confirmación", "¿Desea enviar respuestas?", "Si", "No");
                if (rslt)
                {
                    List<Respuesta> respuestas = new List<Respuesta>();
                    // All answers in one submission share a single capture timestamp.
                    var fechaCaptura = App.Now;
                    // An answer is built for every question, including questions already disabled
                    // because they were answered earlier.
                    foreach (var pregunta in Preguntas)
                    {
                        Respuesta respuesta = new Respuesta()
                        {
                            Planta = pregunta.Planta,
                            ID = pregunta.IDEncuesta,
                            IDPregunta = pregunta.ID,
                            Area = App.DPreferencias.Area,
                            Categoria = App.DPreferencias.Categoria,
                            Depto = App.DPreferencias.Depto,
                            Puesto = App.DPreferencias.Puesto,
                            NumeroEmpleado = App.DPreferencias.NumeroEmpleado == 0 ? App.DPreferencias.Usuario : App.DPreferencias.NumeroEmpleado.ToString(),
                            FechaCaptura = fechaCaptura,
                            RespuestaMultiple1 = pregunta.RespuestaMultiple1,
                            RespuestaMultiple2 = pregunta.RespuestaMultiple2,
                            RespuestaMultiple3 = pregunta.RespuestaMultiple3,
                            RespuestaMultiple4 = pregunta.RespuestaMultiple4,
                            RespuestaAbierta = pregunta.RespuestaAbierta
                        };
                        respuestas.Add(respuesta);
                    }
                    try
                    {
                        RespuestaRepository repository = new RespuestaRepository();
                        repository.Agregar(respuestas);
                    }
                    catch (Exception ex)
                    {
                        // If saving fails, the error is reported and the method returns before
                        // Regresar, so the page stays open with the user's input intact.
                        ex.GetError();
                        return;
                    }

                    // Surveys needing approval skip this message. Instead, after Regresar pops
                    // this page, a Comprobante page is pushed as a modal.
                    if (EncuestaSel.Aprobacion != "S") await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Información", "Respuestas enviada.", "ok");
                    Regresar();
                    if (EncuestaSel.Aprobacion == "S")
                    {
                        Comprobante comprobante = new Comprobante(EncuestaSel);
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(comprobante);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the callback first and then starts PopModalAsync without awaiting it. The catch
        /// therefore only sees exceptions thrown before the pop's task is returned.
        /// </summary>
        public void Regresar()
        {
            try
            {
                CallBack?.Invoke();
                Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch(Exception ex)
            {
                ex.GetError();
            }
        }
    }
}
