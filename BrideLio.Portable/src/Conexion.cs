/*
 * Builds the web API endpoint addresses the app calls and turns the server's JSON replies into
 * typed objects. Each public endpoint property joins the shared BaseAddress with a private
 * relative path at read time, so reassigning BaseAddress redirects every endpoint at once.
 * RevisarConexion throws when the device reports no network. GetDatosZona reads an HTTP response
 * whose body is an envelope with Response, Error and DataObj members. When the server-time
 * preference is on and the target type has DateTime properties, it strips dots from date fields,
 * deserializes into a type emitted at run time that holds those fields as strings, and copies each
 * value into T, turning each string into a DateTime shifted by its own offset.
 */
using Plugin.Connectivity;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Reflection.Emit;

using Xamarin.Forms;

namespace BrideLio.Portable
{
    /// <summary>
    /// All members are static, so BaseAddress and every relative path are state shared by the whole
    /// process. Calling the setter of one endpoint changes that endpoint for every caller, not just
    /// the one that set it.
    /// </summary>
    public static class Conexion
    {
        #region Propiedades
        /// <summary>
        /// BaseAddress copies this value once, when the class is initialized. Assigning
        /// BaseAddressOrg afterwards does not change BaseAddress.
        /// </summary>
        public static string BaseAddressOrg { get; set; } = Device.RuntimePlatform == "Android" ? "https://hr-portal.example/" : "https://hr-portal.example/";
        /// <summary>
        /// Every endpoint getter reads this on each access instead of keeping a copy. The getters
        /// concatenate without adding a separator, and the relative paths below have no leading
        /// slash, so this value must end with '/'.
        /// </summary>
        public static string BaseAddress { get; set; } = BaseAddressOrg;

        /// <summary>
        /// Relative paths in Controller/Action form. Each one is reached only through a matching
        /// public property below, which puts BaseAddress in front of it.
        /// </summary>
        private static string versionApp { get; set; } = "VersionApp/Obtener";
        private static string now { get; set; } = "VersionApp/Now";
        private static string obtenerPlantas { get; set; } = "Planta/Obtener";

        private static string obtenerUsuario { get; set; } = "Usuario/ObtenerUsuario";
        private static string obtenerUsuarios { get; set; } = "Usuario/ObtenerUsuarios";
        private static string actualizarUsuario { get; set; } = "Usuario/ActualizarUsuario";
        private static string bloquearUsuario { get; set; } = "Usuario/BloquearUsuario";
        private static string desbloquearUsuario { get; set; } = "Usuario/DesbloquearUsuario";
        /// <summary>
        /// Targets the Empleado controller even though it is declared among the Usuario paths.
        /// </summary>
        private static string desbloquearEmpleado { get; set; } = "Empleado/DesbloquearEmpleado";

        /// <summary>
        /// The action here is ObtenerUsuarioEmpleado, so the path does not follow the word order of
        /// the field name.
        /// </summary>
        private static string obtenerEmpleadoUsuarios { get; set; } = "Empleado/ObtenerUsuarioEmpleado";
        private static string obtenerEmpleado { get; set; } = "Empleado/ObtenerEmpleado";
        private static string obtenerEmpleados { get; set; } = "Empleado/ObtenerEmpleados";
        /// <summary>
        /// Targets the ModificarPasswordFecha action, not an action named after the field.
        /// </summary>
        private static string modificarPasswordEmpleado { get; set; } = "Empleado/ModificarPasswordFecha";
        /// <summary>
        /// This path calls BloquearUsuario on the Empleado controller, a different endpoint from
        /// bloquearUsuario, which targets the Usuario controller.
        /// </summary>
        private static string bloquearEmpleado { get; set; } = "Empleado/BloquearUsuario";
        private static string enviarCorreoEmpleado { get; set; } = "Empleado/EnviarCorreo";
        private static string obtenerDatosEmpleado { get; set; } = "Empleado/ObtenerDatos";
        private static string modificarRutaEmpleado { get; set; } = "Empleado/ModificarRuta";
        private static string modificarDatosCellEmpleado { get; set; } = "Empleado/ModificarDatosCell";

        private static string obtenerVacantes { get; set; } = "Vacante/Obtener";
        private static string obtenerVacantesReq { get; set; } = "VacanteReq/Obtener";
        private static string agregarPostulente { get; set; } = "Postulante/Agregar";
        private static string cambiarEstatusPostulente { get; set; } = "Postulante/CambiarEstatus";

        private static string obtenerParametro { get; set; } = "Parametro/ObtenerParametro";
        private static string obtenerParametros { get; set; } = "Parametro/ObtenerParametros";
        private static string obtenerDiasHabilesParametros { get; set; } = "Parametro/ObtenerDiasHabiles";
        private static string validarContrasenaAgregarOModificar { get; set; } = "SeguridadContrasena/ValidarContrasenaAgregarOModificar";

        private static string obtenerNoticia { get; set; } = "Noticia/Obtener";
        private static string obtenerCategoriaNoticia { get; set; } = "Noticia/ObtenerCategoria";
        private static string sinContestarNoticia { get; set; } = "Noticia/SinContestar";
        private static string sinContestarCategoriaNoticia { get; set; } = "Noticia/SinContestarCategoria";
        private static string obtenerImagenesForSizeNoticia { get; set; } = "Noticia/ObtenerImagenesForSize";
        private static string obtenerUltimaNoticiasNoticia { get; set; } = "Noticia/ObtenerUltimaNoticias";
        private static string countNoticiaView { get; set; } = "NoticiaView/Count";
        private static string obtenerNoticiaView { get; set; } = "NoticiaView/Obtener";
        private static string agregarNoticiaView { get; set; } = "NoticiaView/Agregar";

        /// <summary>
        /// Points to the ObtenerPorEmpleado action, and the public ObtenerSugerencia property
        /// returns it.
        /// </summary>
        private static string obtenerSugerencia { get; set; } = "Sugerencia/ObtenerPorEmpleado";
        private static string agregarSugerencia { get; set; } = "Sugerencia/Agregar";
        private static string eliminarSugerencia { get; set; } = "Sugerencia/Eliminar";
        /// <summary>
        /// Backs the public ModificarSugerencia property but points to the ModificarComentario
        /// action. The field on the next line is the one that targets the ModificarSugerencia
        /// action.
        /// </summary>
        private static string moficarSugerencia { get; set; } = "Sugerencia/ModificarComentario";
        private static string modificarSugerenciaSugerencia { get; set; } = "Sugerencia/ModificarSugerencia";

        private static string obtenerEncuesta { get; set; } = "Encuesta/Obtener";
        /// <summary>
        /// Lives under the Encuesta controller even though its name has no Encuesta suffix.
        /// </summary>
        private static string obtenerAprobacion { get; set; } = "Encuesta/ObtenerAprobacion";
        private static string sinContestarEncuesta { get; set; } = "Encuesta/SinContestar";
        private static string obtenerImagenesForSizeEncuesta { get; set; } = "Encuesta/ObtenerImagenesForSize";

        private static string obtenerPregunta { get; set; } = "Pregunta/Obtener";

        private static string obtenerRespuesta { get; set; } = "Respuestas/Obtener";
        private static string agregarRespuesta { get; set; } = "Respuestas/Agregar";

        private static string obtenerEventoClick { get; set; } = "EventoClick/Obtener";
        private static string obtenerImagenesForSizeEventoClick { get; set; } = "EventoClick/ObtenerImagenesForSize";
        private static string sinContestarEventoClick { get; set; } = "EventoClick/SinContestar";

        private static string obtenerEventoView { get; set; } = "EventoView/Obtener";
        private static string agregarEventoView { get; set; } = "EventoView/Agregar";

        private static string obtenerEventosImgBin { get; set; } = "EventosImgBin/Obtener";
        private static string obtenerRangoEventosImgBin { get; set; } = "EventosImgBin/ObtenerRango";
        private static string obtenerNumeroEventosImgBin { get; set; } = "EventosImgBin/ObtenerNumero";
        private static string obtenerImagenesForSizeEventosImgBin { get; set; } = "EventosImgBin/ObtenerImagenesForSize";
        private static string obtenerUrlEventosImgBin { get; set; } = "EventosImgBin/ObtenerUrl";

        private static string agregarEventoImgView { get; set; } = "EventoImgView/Agregar";
        private static string agregarViewsEventoImgView { get; set; } = "EventoImgView/AgregarViews";
        /// <summary>
        /// Two fields with similar names that call different controllers: EventoImgView here and
        /// EventoView on the next line.
        /// </summary>
        private static string obtenerEventosVistasEventoImgView { get; set; } = "EventoImgView/ObtenerEventosVistas";
        private static string obtenerEventosVistasEventoView { get; set; } = "EventoView/ObtenerEventosVistas";

        private static string obtenerImagenCumpleanosImg { get; set; } = "CumpleanosImg/ObtenerImagen";
        private static string obtenerImagenTipoCumpleanosImg { get; set; } = "CumpleanosImg/ObtenerImagenTipo";
        private static string obtenerUrlCumpleanosImg { get; set; } = "CumpleanosImg/ObtenerUrl";

        private static string obtenerImagenImg { get; set; } = "Img/ObtenerImagen";
        private static string obtenerUrlImg { get; set; } = "Img/ObtenerUrl";
        private static string eliminarArchivoImg { get; set; } = "Img/EliminarArchivo";
        private static string existeArchivoImg { get; set; } = "Img/ExisteArchivo";

        private static string agregarMensajes { get; set; } = "Mensajes/Agregar";
        private static string obtenerMensajes { get; set; } = "Mensajes/Obtener";
        private static string sinLeerMensajes { get; set; } = "Mensajes/SinLeer";
        private static string actualizarAvatarUsuarioMensajes { get; set; } = "Mensajes/ActualizarAvatarUsuario";

        private static string obtenerReloj { get; set; } = "Reloj/Obtener";

        private static string obtenerCitas { get; set; } = "Citas/Obtener";
        private static string agregarCitas { get; set; } = "Citas/Agregar";
        private static string eliminarCitas { get; set; } = "Citas/Eliminar";
        private static string modificarCitas { get; set; } = "Citas/Modificar";
        private static string enviarNotificacionCitas { get; set; } = "Citas/EnviarNotificacion";
        private static string citasDelDiaCitas { get; set; } = "Citas/CitasDelDia";

        private static string obtenerMenuConfig { get; set; } = "MenuConfig/Obtener";

        private static string obtenerCoordenadas { get; set; } = "Coordenadas/Obtener";

        private static string obtenerRuta { get; set; } = "Ruta/Obtener";
        private static string obtenerActivasRuta { get; set; } = "Ruta/ObtenerActivas";

        private static string obtenerTurnosTurno { get; set; } = "Turno/ObtenerTurnos";
        private static string obtenerTurnoTurno { get; set; } = "Turno/ObtenerTurno";

        private static string obtenerTipoDoc { get; set; } = "TipoDoc/Obtener";
        private static string obtenerDocumentos { get; set; } = "Documentos/Obtener";
        private static string agregarDocumentos { get; set; } = "Documentos/Agregar";
        private static string modificarEstatusDocumentos { get; set; } = "Documentos/ModificarEstatus";
        private static string sinRevisarDocumentos { get; set; } = "Documentos/SinRevisar";
        private static string eliminarDocumentos { get; set; } = "Documentos/Eliminar";

        private static string auditoriasGetAuditoriasD { get; set; } = "Auditorias/GetAuditoriasD";

        private static string horariosGPSObtenerHorariosGPSDisponble { get; set; } = "HorariosGPS/ObtenerHorariosGPSDisponble";

        private static string agregarRecorridos { get; set; } = "Recorridos/Agregar";
        /// <summary>
        /// Shows the pattern every endpoint property below repeats. The getter returns BaseAddress
        /// followed by the relative path, while the setter stores its value as the new relative
        /// path. Because of that asymmetry, the setter expects a relative path. Assigning a full
        /// URL would make the next read return BaseAddress followed by that whole URL. Example:
        /// with BaseAddress ending in '/', the default read gives that address followed by
        /// VersionApp/Obtener.
        /// </summary>
        public static string VersionApp
        {
            get
            {
                // The concatenation runs on every read, so the result always reflects the current
                // BaseAddress.
                return BaseAddress + versionApp;
            }
            set
            {
                // Only the relative part is replaced. BaseAddress and every other endpoint are
                // left untouched.
                versionApp = value;
            }
        }

        /// <summary>
        /// Uses the same VersionApp controller as the property above, but calls its Now action.
        /// </summary>
        public static string Now
        {
            get
            {
                return BaseAddress + now;
            }
            set
            {
                now = value;
            }
        }

        public static string ObtenerPlantas
        {
            get
            {
                return BaseAddress + obtenerPlantas;
            }
            set
            {
                obtenerPlantas = value;
            }
        }

        public static string ObtenerUsuario
        {
            get
            {
                return BaseAddress + obtenerUsuario;
            }
            set
            {
                obtenerUsuario = value;
            }
        }

        public static string ObtenerUsuarios
        {
            get
            {
                return BaseAddress + obtenerUsuarios;
            }
            set
            {
                obtenerUsuarios = value;
            }
        }

        public static string ActualizarUsuario
        {
            get
            {
                return BaseAddress + actualizarUsuario;
            }
            set
            {
                actualizarUsuario = value;
            }
        }

        public static string BloquearUsuario
        {
            get
            {
                return BaseAddress + bloquearUsuario;
            }
            set
            {
                bloquearUsuario = value;
            }
        }

        public static string DesbloquearUsuario
        {
            get
            {
                return BaseAddress + desbloquearUsuario;
            }
            set
            {
                desbloquearUsuario = value;
            }
        }

        /// <summary>
        /// Its backing field sits in the Usuario group, but the path goes to the Empleado
        /// controller.
        /// </summary>
        public static string DesbloquearEmpleado
        {
            get
            {
                return BaseAddress + desbloquearEmpleado;
            }
            set
            {
                desbloquearEmpleado = value;
            }
        }

        public static string ObtenerEmpleadoUsuarios
        {
            get
            {
                return BaseAddress + obtenerEmpleadoUsuarios;
            }
            set
            {
                obtenerEmpleadoUsuarios = value;
            }
        }


        public static string ObtenerEmpleado
        {
            get
            {
                return BaseAddress + obtenerEmpleado;
            }
            set
            {
                obtenerEmpleado = value;
            }
        }

        public static string ObtenerEmpleados
        {
            get
            {
                return BaseAddress + obtenerEmpleados;
            }
            set
            {
                obtenerEmpleados = value;
            }
        }

        public static string ModificarPasswordEmpleado
        {
            get
            {
                return BaseAddress + modificarPasswordEmpleado;
            }
            set
            {
                modificarPasswordEmpleado = value;
            }
        }

        /// <summary>
        /// Returns the Empleado/BloquearUsuario address. Do not confuse it with BloquearUsuario,
        /// which returns the Usuario/BloquearUsuario address.
        /// </summary>
        public static string BloquearEmpleado
        {
            get
            {
                return BaseAddress + bloquearEmpleado;
            }
            set
            {
                bloquearEmpleado = value;
            }
        }

        public static string EnviarCorreoEmpleado
        {
            get
            {
                return BaseAddress + enviarCorreoEmpleado;
            }
            set
            {
                enviarCorreoEmpleado = value;
            }
        }

        public static string ObtenerDatosEmpleado
        {
            get
            {
                return BaseAddress + obtenerDatosEmpleado;
            }
            set
            {
                obtenerDatosEmpleado = value;
            }
        }

        public static string ModificarRutaEmpleado
        {
            get
            {
                return BaseAddress + modificarRutaEmpleado;
            }
            set
            {
                modificarRutaEmpleado = value;
            }
        }

        public static string ModificarDatosCellEmpleado
        {
            get
            {
                return BaseAddress + modificarDatosCellEmpleado;
            }
            set
            {
                modificarDatosCellEmpleado = value;
            }
        }

        public static string ObtenerVacantes
        {
            get
            {
                return BaseAddress + obtenerVacantes;
            }
            set
            {
                obtenerVacantes = value;
            }
        }

        public static string ObtenerVacantesReq
        {
            get
            {
                return BaseAddress + obtenerVacantesReq;
            }
            set
            {
                obtenerVacantesReq = value;
            }
        }

        public static string AgregarPostulente
        {
            get
            {
                return BaseAddress + agregarPostulente;
            }
            set
            {
                agregarPostulente = value;
            }
        }

        public static string CambiarEstatusPostulente
        {
            get
            {
                return BaseAddress + cambiarEstatusPostulente;
            }
            set
            {
                cambiarEstatusPostulente = value;
            }
        }

        public static string ObtenerParametro
        {
            get
            {
                return BaseAddress + obtenerParametro;
            }
            set
            {
                obtenerParametro = value;
            }
        }

        public static string ObtenerParametros
        {
            get
            {
                return BaseAddress + obtenerParametros;
            }
            set
            {
                obtenerParametros = value;
            }
        }


        public static string ObtenerDiasHabilesParametros
        {
            get
            {
                return BaseAddress + obtenerDiasHabilesParametros;
            }
            set
            {
                obtenerDiasHabilesParametros = value;
            }
        }

        public static string ValidarContrasenaAgregarOModificar
        {
            get
            {
                return BaseAddress + validarContrasenaAgregarOModificar;
            }
            set
            {
                validarContrasenaAgregarOModificar = value;
            }
        }

        public static string ObtenerNoticia
        {
            get
            {
                return BaseAddress + obtenerNoticia;
            }
            set
            {
                obtenerNoticia = value;
            }
        }

        public static string ObtenerCategoriaNoticia
        {
            get
            {
                return BaseAddress + obtenerCategoriaNoticia;
            }
            set
            {
                obtenerCategoriaNoticia = value;
            }
        }

        public static string SinContestarNoticia
        {
            get
            {
                return BaseAddress + sinContestarNoticia;
            }
            set
            {
                sinContestarNoticia = value;
            }
        }

        public static string SinContestarCategoriaNoticia
        {
            get
            {
                return BaseAddress + sinContestarCategoriaNoticia;
            }
            set
            {
                sinContestarCategoriaNoticia = value;
            }
        }

        public static string ObtenerImagenesForSizeNoticia
        {
            get
            {
                return BaseAddress + obtenerImagenesForSizeNoticia;
            }
            set
            {
                obtenerImagenesForSizeNoticia = value;
            }
        }

        public static string ObtenerUltimaNoticiasNoticia
        {
            get
            {
                return BaseAddress + obtenerUltimaNoticiasNoticia;
            }
            set
            {
                obtenerUltimaNoticiasNoticia = value;
            }
        }

        public static string CountNoticiaView
        {
            get
            {
                return BaseAddress + countNoticiaView;
            }
            set
            {
                countNoticiaView = value;
            }
        }

        public static string ObtenerNoticiaView
        {
            get
            {
                return BaseAddress + obtenerNoticiaView;
            }
            set
            {
                obtenerNoticiaView = value;
            }
        }

        public static string AgregarNoticiaView
        {
            get
            {
                return BaseAddress + agregarNoticiaView;
            }
            set
            {
                agregarNoticiaView = value;
            }
        }

        public static string ObtenerSugerencia
        {
            get
            {
                return BaseAddress + obtenerSugerencia;
            }
            set
            {
                obtenerSugerencia = value;
            }
        }

        public static string AgregarSugerencia
        {
            get
            {
                return BaseAddress + agregarSugerencia;
            }
            set
            {
                agregarSugerencia = value;
            }
        }

        public static string EliminarSugerencia
        {
            get
            {
                return BaseAddress + eliminarSugerencia;
            }
            set
            {
                eliminarSugerencia = value;
            }
        }

        /// <summary>
        /// Reads and writes the field moficarSugerencia, so the address it returns ends in
        /// Sugerencia/ModificarComentario.
        /// </summary>
        public static string ModificarSugerencia
        {
            get
            {
                return BaseAddress + moficarSugerencia;
            }
            set
            {
                moficarSugerencia = value;
            }
        }

        /// <summary>
        /// This is the property that reaches the ModificarSugerencia action of the Sugerencia
        /// controller.
        /// </summary>
        public static string ModificarSugerenciaSugerencia
        {
            get
            {
                return BaseAddress + modificarSugerenciaSugerencia;
            }
            set
            {
                modificarSugerenciaSugerencia = value;
            }
        }

        public static string ObtenerEncuesta
        {
            get
            {
                return BaseAddress + obtenerEncuesta;
            }
            set
            {
                obtenerEncuesta = value;
            }
        }

        public static string ObtenerAprobacion
        {
            get
            {
                return BaseAddress + obtenerAprobacion;
            }
            set
            {
                obtenerAprobacion = value;
            }
        }

        public static string SinContestarEncuesta
        {
            get
            {
                return BaseAddress + sinContestarEncuesta;
            }
            set
            {
                sinContestarEncuesta = value;
            }
        }

        public static string ObtenerImagenesForSizeEncuesta
        {
            get
            {
                return BaseAddress + obtenerImagenesForSizeEncuesta;
            }
            set
            {
                obtenerImagenesForSizeEncuesta = value;
            }
        }

        public static string ObtenerPregunta
        {
            get
            {
                return BaseAddress + obtenerPregunta;
            }
            set
            {
                obtenerPregunta = value;
            }
        }

        public static string ObtenerRespuesta
        {
            get
            {
                return BaseAddress + obtenerRespuesta;
            }
            set
            {
                obtenerRespuesta = value;
            }
        }

        public static string AgregarRespuesta
        {
            get
            {
                return BaseAddress + agregarRespuesta;
            }
            set
            {
                agregarRespuesta = value;
            }
        }

        public static string ObtenerEventoClick
        {
            get
            {
                return BaseAddress + obtenerEventoClick;
            }
            set
            {
                obtenerEventoClick = value;
            }
        }

        public static string ObtenerImagenesForSizeEventoClick
        {
            get
            {
                return BaseAddress + obtenerImagenesForSizeEventoClick;
            }
            set
            {
                obtenerImagenesForSizeEventoClick = value;
            }
        }

        public static string SinContestarEventoClick
        {
            get
            {
                return BaseAddress + sinContestarEventoClick;
            }
            set
            {
                sinContestarEventoClick = value;
            }
        }

        public static string ObtenerEventoView
        {
            get
            {
                return BaseAddress + obtenerEventoView;
            }
            set
            {
                obtenerEventoView = value;
            }
        }

        public static string AgregarEventoView
        {
            get
            {
                return BaseAddress + agregarEventoView;
            }
            set
            {
                agregarEventoView = value;
            }
        }

        public static string ObtenerEventosImgBin
        {
            get
            {
                return BaseAddress + obtenerEventosImgBin;
            }
            set
            {
                obtenerEventosImgBin = value;
            }
        }

        public static string ObtenerRangoEventosImgBin
        {
            get
            {
                return BaseAddress + obtenerRangoEventosImgBin;
            }
            set
            {
                obtenerRangoEventosImgBin = value;
            }
        }

        public static string ObtenerNumeroEventosImgBin
        {
            get
            {
                return BaseAddress + obtenerNumeroEventosImgBin;
            }
            set
            {
                obtenerNumeroEventosImgBin = value;
            }
        }

        public static string ObtenerImagenesForSizeEventosImgBin
        {
            get
            {
                return BaseAddress + obtenerImagenesForSizeEventosImgBin;
            }
            set
            {
                obtenerImagenesForSizeEventosImgBin = value;
            }
        }

        public static string ObtenerUrlEventosImgBin
        {
            get
            {
                return BaseAddress + obtenerUrlEventosImgBin;
            }
            set
            {
                obtenerUrlEventosImgBin = value;
            }
        }

        public static string AgregarEventoImgView
        {
            get
            {
                return BaseAddress + agregarEventoImgView;
            }
            set
            {
                agregarEventoImgView = value;
            }
        }

        public static string AgregarViewsEventoImgView
        {
            get
            {
                return BaseAddress + agregarViewsEventoImgView;
            }
            set
            {
                agregarViewsEventoImgView = value;
            }
        }

        public static string ObtenerEventosVistasEventoImgView
        {
            get
            {
                return BaseAddress + obtenerEventosVistasEventoImgView;
            }
            set
            {
                obtenerEventosVistasEventoImgView = value;
            }
        }

        /// <summary>
        /// Its backing field is declared next to the EventoImgView paths, but the address targets
        /// the EventoView controller.
        /// </summary>
        public static string ObtenerEventosVistasEventoView
        {
            get
            {
                return BaseAddress + obtenerEventosVistasEventoView;
            }
            set
            {
                obtenerEventosVistasEventoView = value;
            }
        }

        public static string ObtenerImagenCumpleanosImg
        {
            get
            {
                return BaseAddress + obtenerImagenCumpleanosImg;
            }
            set
            {
                obtenerImagenCumpleanosImg = value;
            }
        }


        public static string ObtenerImagenTipoCumpleanosImg
        {
            get
            {
                return BaseAddress + obtenerImagenTipoCumpleanosImg;
            }
            set
            {
                obtenerImagenTipoCumpleanosImg = value;
            }
        }

        public static string ObtenerUrlCumpleanosImg
        {
            get
            {
                return BaseAddress + obtenerUrlCumpleanosImg;
            }
            set
            {
                obtenerUrlCumpleanosImg = value;
            }
        }

        public static string ObtenerImagenImg
        {
            get
            {
                return BaseAddress + obtenerImagenImg;
            }
            set
            {
                obtenerImagenImg = value;
            }
        }

        public static string ObtenerUrlImg
        {
            get
            {
                return BaseAddress + obtenerUrlImg;
            }
            set
            {
                obtenerUrlImg = value;
            }
        }

        public static string EliminarArchivoImg
        {
            get
            {
                return BaseAddress + eliminarArchivoImg;
            }
            set
            {
                eliminarArchivoImg = value;
            }
        }

        public static string ExisteArchivoImg
        {
            get
            {
                return BaseAddress + existeArchivoImg;
            }
            set
            {
                existeArchivoImg = value;
            }
        }

        public static string AgregarMensajes
        {
            get
            {
                return BaseAddress + agregarMensajes;
            }
            set
            {
                agregarMensajes = value;
            }
        }

        public static string ObtenerMensajes
        {
            get
            {
                return BaseAddress + obtenerMensajes;
            }
            set
            {
                obtenerMensajes = value;
            }
        }

        public static string SinLeerMensajes
        {
            get
            {
                return BaseAddress + sinLeerMensajes;
            }
            set
            {
                sinLeerMensajes = value;
            }
        }

        public static string ActualizarAvatarUsuarioMensajes
        {
            get
            {
                return BaseAddress + actualizarAvatarUsuarioMensajes;
            }
            set
            {
                actualizarAvatarUsuarioMensajes = value;
            }
        }

        public static string ObtenerReloj
        {
            get
            {
                return BaseAddress + obtenerReloj;
            }
            set
            {
                obtenerReloj = value;
            }
        }

        public static string ObtenerCitas
        {
            get
            {
                return BaseAddress + obtenerCitas;
            }
            set
            {
                obtenerCitas = value;
            }
        }

        public static string AgregarCitas
        {
            get
            {
                return BaseAddress + agregarCitas;
            }
            set
            {
                agregarCitas = value;
            }
        }

        public static string EliminarCitas
        {
            get
            {
                return BaseAddress + eliminarCitas;
            }
            set
            {
                eliminarCitas = value;
            }
        }

        public static string ModificarCitas
        {
            get
            {
                return BaseAddress + modificarCitas;
            }
            set
            {
                modificarCitas = value;
            }
        }

        public static string EnviarNotificacionCitas
        {
            get
            {
                return BaseAddress + enviarNotificacionCitas;
            }
            set
            {
                enviarNotificacionCitas = value;
            }
        }

        public static string CitasDelDiaCitas
        {
            get
            {
                return BaseAddress + citasDelDiaCitas;
            }
            set
            {
                citasDelDiaCitas = value;
            }
        }

        public static string ObtenerMenuConfig
        {
            get
            {
                return BaseAddress + obtenerMenuConfig;
            }
            set
            {
                obtenerMenuConfig = value;
            }
        }

        public static string ObtenerCoordenadas
        {
            get
            {
                return BaseAddress + obtenerCoordenadas;
            }
            set
            {
                obtenerCoordenadas = value;
            }
        }

        public static string ObtenerRuta
        {
            get
            {
                return BaseAddress + obtenerRuta;
            }
            set
            {
                obtenerRuta = value;
            }
        }

        public static string ObtenerActivasRuta
        {
            get
            {
                return BaseAddress + obtenerActivasRuta;
            }
            set
            {
                obtenerActivasRuta = value;
            }
        }

        public static string ObtenerTurnosTurno
        {
            get
            {
                return BaseAddress + obtenerTurnosTurno;
            }
            set
            {
                obtenerTurnosTurno = value;
            }
        }

        public static string ObtenerTurnoTurno
        {
            get
            {
                return BaseAddress + obtenerTurnoTurno;
            }
            set
            {
                obtenerTurnoTurno = value;
            }
        }

        public static string ObtenerTipoDoc
        {
            get
            {
                return BaseAddress + obtenerTipoDoc;
            }
            set
            {
                obtenerTipoDoc = value;
            }
        }

        public static string ObtenerDocumentos
        {
            get
            {
                return BaseAddress + obtenerDocumentos;
            }
            set
            {
                obtenerDocumentos = value;
            }
        }

        public static string AgregarDocumentos
        {
            get
            {
                return BaseAddress + agregarDocumentos;
            }
            set
            {
                agregarDocumentos = value;
            }
        }

        public static string ModificarEstatusDocumentos
        {
            get
            {
                return BaseAddress + modificarEstatusDocumentos;
            }
            set
            {
                modificarEstatusDocumentos = value;
            }
        }

        public static string SinRevisarDocumentos
        {
            get
            {
                return BaseAddress + sinRevisarDocumentos;
            }
            set
            {
                sinRevisarDocumentos = value;
            }
        }

        public static string EliminarDocumentos
        {
            get
            {
                return BaseAddress + eliminarDocumentos;
            }
            set
            {
                eliminarDocumentos = value;
            }
        }

        public static string AuditoriasGetAuditoriasD
        {
            get
            {
                return BaseAddress + auditoriasGetAuditoriasD;
            }
            set
            {
                auditoriasGetAuditoriasD = value;
            }
        }

        public static string HorariosGPSObtenerHorariosGPSDisponble
        {
            get
            {
                return BaseAddress + horariosGPSObtenerHorariosGPSDisponble;
            }
            set
            {
                horariosGPSObtenerHorariosGPSDisponble = value;
            }
        }

        public static string AgregarRecorridos
        {
            get
            {
                return BaseAddress + agregarRecorridos;
            }
            set
            {
                agregarRecorridos = value;
            }
        }
        #endregion

        #region Funciones
        /// <summary>
        /// Returns normally when Plugin.Connectivity reports a connection and throws a plain
        /// System.Exception otherwise, so callers must catch Exception to handle the offline case.
        /// The check makes no request to BaseAddress. It only asks the device whether a network is
        /// connected.
        /// </summary>
        public static void RevisarConexion()
        {
            var isConnected = CrossConnectivity.Current.IsConnected;
            if (!isConnected)
            {
                throw new System.Exception("No tiene conexion a internet");
            }
        }

        /// <summary>
        /// Turns an HTTP response into T. The body must be JSON for an envelope with Response,
        /// Error and DataObj. If Response is false, the Error text is thrown as a System.Exception.
        /// If DataObj is null, default(T) is returned. Otherwise DataObj is deserialized as T. The
        /// HTTP status code is not inspected, so every reply goes through the same envelope
        /// parsing.
        /// </summary>
        public static T GetDatosZona<T>(HttpResponseMessage response)
        {
            // Blocks the calling thread until the whole body has been read, because this method is
            // synchronous.
            var respuesta = response.Content.ReadAsStringAsync().Result;

            // tipoDatos is the type each payload item is read into, and tipo is the type handed to
            // the deserializer. Both start as T and change only on the server-time path.
            Type tipoDatos = typeof(T);

            Type tipo = typeof(T);
            Dictionary<string, Type> campos;

            var camposFecha = new List<string>();
            // Fills camposFecha with the names of T's DateTime properties, or those of T's first
            // generic argument. campos maps every property name to its type, with DateTime
            // replaced by string.
            campos = ObtenerCampos<T>(out camposFecha);

            var seUsaHoraServidor = App.DPreferencias.UsaHoraServer;
            // The server-time path runs only when the preference is on and there is at least one
            // DateTime property to convert. Otherwise the payload is deserialized straight into T
            // and no type is emitted.
            seUsaHoraServidor = seUsaHoraServidor && camposFecha.Count > 0;

            if (seUsaHoraServidor)
            {
                // Removes every '.' from the comma-separated pieces that name a date field, across
                // the whole envelope text, before that text is parsed.
                respuesta = QuitarFechasString(respuesta, camposFecha);
                // Emits a new type with the same property names as T's element type, but with
                // string in place of DateTime, so the date text is captured unparsed.
                tipoDatos = CreateTypeDynamic(campos);
            }

            // DateParseHandling.None makes the reader keep date-looking values as their original
            // text while the envelope is read, instead of converting them to DateTime.
            Data data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(respuesta, new Newtonsoft.Json.JsonSerializerSettings { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });
            // A false Response is reported by throwing, not by returning null. Callers cannot tell
            // a server-side error from a missing payload by the return value alone.
            if (data.Response)
            {
                if (data.DataObj != null)
                {
                    // The payload is turned back into text through DataObj.ToString() and
                    // deserialized a second time. Whatever DataObj holds must therefore render as
                    // JSON.
                    respuesta = data.DataObj.ToString();
                    if (seUsaHoraServidor)
                    {
                        // The extracted text is stripped of date dots again. Then the
                        // deserialization target becomes List of the emitted type for any generic
                        // T, or the emitted type itself otherwise. A generic T is thus treated as
                        // a list whose first generic argument is the element type.
                        respuesta = QuitarFechasString(respuesta, camposFecha);
                        if (tipo.IsGenericType)
                            tipo = typeof(List<>).MakeGenericType(tipoDatos);
                        else
                            tipo = tipoDatos;
                    }
                    // This Json.NET overload returns object. On the plain path that object already
                    // has type T, so the cast below cannot fail for a well-formed payload.
                    var objeto = Newtonsoft.Json.JsonConvert.DeserializeObject(respuesta, tipo);
                    if (!seUsaHoraServidor)
                        return (T)objeto;
                    else
                    {
                        // On the server-time path, the emitted-type object or list is copied into
                        // a fresh T, and each date string is converted through GetDateTime.
                        T datos = CrearDatos<T>(objeto, tipoDatos);
                        return datos;
                    }
                }
                else
                    return default(T);
            }
            else
            {
                // Thrown as a plain System.Exception whose message is the envelope's Error text.
                throw new System.Exception(data.Error);
            }
        }

        /// <summary>
        /// Copies one emitted-type object into a new T, matching properties by name. A DateTime
        /// destination gets its string parsed by GetDateTime. A null value leaves the property at
        /// its default instead of writing null. A generic T is handed to LlenarLista, which builds
        /// the list form instead.
        /// </summary>
        private static T CrearDatos<T>(object datoSF, Type tipoDatos)
        {
            var tipoDatosMostrar = typeof(T);
            // T must have a public parameterless constructor, because an instance is created here
            // even when the generic branch then replaces it.
            object datosSF = Activator.CreateInstance(tipoDatosMostrar);

            if (tipoDatosMostrar.IsGenericType)
            {
                datosSF = LlenarLista<T>(datoSF, tipoDatos);
            }
            else
            {
                var propiedadesSF = tipoDatosMostrar.GetProperties();
                var propiedades = tipoDatos.GetProperties();
                foreach (var propiedad in propiedadesSF)
                {
                    // Every property name of T is expected on the emitted type, because both come
                    // from the same property list in ObtenerCampos. A name missing there would
                    // leave propiedad_encontrada null and make GetValue throw.
                    var propiedad_encontrada = propiedades.FirstOrDefault(i => i.Name == propiedad.Name);
                    var valor = propiedad_encontrada.GetValue(datoSF);
                    var permitido = true;
                    // Only exact DateTime properties are converted. ObtenerCampos does not turn a
                    // DateTime? into a string, so a nullable date is copied exactly as it was
                    // deserialized.
                    if (propiedad.PropertyType == typeof(DateTime))
                    {
                        if (valor != null)
                        {
                            valor = GetDateTime(valor);
                            permitido = true;
                        }
                        else
                            permitido = false;
                    }
                    // Read-only properties of T are skipped. The single & evaluates both operands
                    // but gives the same result as && here.
                    if (propiedad.CanWrite & permitido)
                        propiedad.SetValue(datosSF, valor);
                }
            }

            return (T)datosSF;
        }

        /// <summary>
        /// Parses a date string by fixed character positions: year at 0-3, month at 5-6, day at
        /// 8-9, hour at 11-12, minute at 14-15 and second at 17-18, as in 2020-05-01T10:20:30.
        /// Fraction digits are expected from index 19, with the dot already removed. A trailing
        /// +hh:mm or -hh:mm offset is added to the clock time. Any exception returns the DateTime
        /// built so far.
        /// </summary>
        private static DateTime GetDateTime(object valor)
        {
            var cadenaFecha = valor.ToString();

            string cadenaAnio, cadenaMes, cadenaDia, cadenaHora, cadenaMinuto, cadenaSegundo, cadenaMSegundo;
            var fecha = new DateTime();
            try
            {
                // These starting values are overwritten by the TryParse calls below, which set 0
                // when parsing fails. A zero month or day then makes the DateTime constructor
                // throw, which lands in the catch.
                int anio = 2000, mes = 1, dia = 1, hora = 0, minuto = 0, segundo = 0, mSegundo = 0;
                // Substring throws when the text is shorter than 19 characters. That also ends in
                // the catch, which returns DateTime.MinValue.
                cadenaAnio = cadenaFecha.Substring(0, 4);
                cadenaMes = cadenaFecha.Substring(5, 2);
                cadenaDia = cadenaFecha.Substring(8, 2);
                cadenaHora = cadenaFecha.Substring(11, 2);
                cadenaMinuto = cadenaFecha.Substring(14, 2);
                cadenaSegundo = cadenaFecha.Substring(17, 2);
                Int32.TryParse(cadenaAnio, out anio);
                Int32.TryParse(cadenaMes, out mes);
                Int32.TryParse(cadenaDia, out dia);
                Int32.TryParse(cadenaHora, out hora);
                Int32.TryParse(cadenaMinuto, out minuto);
                Int32.TryParse(cadenaSegundo, out segundo);
                // Finds the last '+' and the last '-', and the larger index is taken as the
                // position of the offset sign. The date part itself has a '-' at index 7, so for a
                // yyyy-MM-dd string this index is at least 7 even when no offset follows.
                var indiceHoraZona = cadenaFecha.LastIndexOf("+");
                var indiceHoraZona2 = cadenaFecha.LastIndexOf("-");
                if (indiceHoraZona < indiceHoraZona2)
                    indiceHoraZona = indiceHoraZona2;
                if (indiceHoraZona > indiceHoraZona2)
                    indiceHoraZona2 = indiceHoraZona;

                // Rebased to count from just after the seconds. A value of 0 means the offset sits
                // right after the seconds. A positive value means fraction digits come first. A
                // negative value means no offset follows. Example: 2020-05-01T10:20:30123-06:00
                // has its '-' at 22, which gives 3, so 123 is read as the fraction.
                indiceHoraZona = indiceHoraZona - 19;
                if (indiceHoraZona > 0)
                {
                    cadenaMSegundo = cadenaFecha.Substring(19, indiceHoraZona);
                    Int32.TryParse(cadenaMSegundo, out mSegundo);
                }

                mSegundo = 0;
                // The result has whole-second precision, because mSegundo is zero when it is
                // passed to the constructor.
                fecha = new DateTime(anio, mes, dia, hora, minuto, segundo, mSegundo);
                var horaActualizacionMinutos = 0;
                // Reached only when an offset follows the time. Example: for
                // 2020-05-01T10:20:30123-06:00 the index returns to 22, -06 is read as hour -6 and
                // 00 as minutes, giving -360 minutes, so 10:20:30 becomes 04:20:30. With +02:00
                // right after the seconds, the same steps add 120 minutes instead.
                if (indiceHoraZona >= 0)
                {
                    indiceHoraZona = indiceHoraZona + 19;

                    // Three characters keep the sign together with the hours, so TryParse yields a
                    // signed value. The minutes start four characters later, which skips the
                    // colon.
                    cadenaHora = cadenaFecha.Substring(indiceHoraZona, 3);
                    indiceHoraZona = indiceHoraZona + 4;
                    cadenaMinuto = cadenaFecha.Substring(indiceHoraZona, 2);

                    Int32.TryParse(cadenaHora, out hora);
                    Int32.TryParse(cadenaMinuto, out minuto);

                    // For negative hours the minutes are subtracted too, so -05:30 gives -300 - 30
                    // = -330 minutes rather than -270.
                    if (hora < 0)
                        horaActualizacionMinutos = hora * 60 - minuto;
                    else
                        horaActualizacionMinutos = hora * 60 + minuto;

                    return fecha.AddMinutes(horaActualizacionMinutos);
                }

                // No offset was found, so the clock time is returned unchanged. This also covers a
                // string ending in Z.
                return fecha;
            }
            catch (Exception)
            {
                // Returns whatever fecha holds when the failure occurs. That is DateTime.MinValue
                // if construction failed, or the unshifted time if only the offset could not be
                // read.
                return fecha;
            }
        }

        /// <summary>
        /// List counterpart of CrearDatos. It builds a List of T's first generic argument, and for
        /// each item of the deserialized emitted-type list it creates a new element and copies
        /// properties with the same by-name and DateTime rules. The List is cast to T, so T must be
        /// that List type or one it can be assigned to. An empty source yields an empty list.
        /// </summary>
        private static T LlenarLista<T>(object fraccDatas, Type tipoDatos)
        {
            var tipo = typeof(T);
            tipo = tipo.GetGenericArguments()[0];
            var tipoLista = typeof(List<>);
            var tipoListaConstruido = tipoLista.MakeGenericType(tipo);
            T datosLista = (T)Activator.CreateInstance(tipoListaConstruido);
            var propiedadesSF = tipo.GetProperties();
            var propiedades = tipoDatos.GetProperties();
            // fraccDatas must implement IList. In GetDatosZona it is the List of the emitted type
            // produced by the second deserialization.
            foreach (var datoLista in (System.Collections.IList)fraccDatas)
            {
                // The element type needs a public parameterless constructor, since every item is
                // created through Activator.
                var datoMostrar = Activator.CreateInstance(tipo);
                foreach (var propiedad in propiedadesSF)
                {
                    var propiedad_encontrada = propiedades.FirstOrDefault(i => i.Name == propiedad.Name);
                    var valor = propiedad_encontrada.GetValue(datoLista);
                    var permitido = true;
                    if (propiedad.PropertyType == typeof(DateTime))
                    {
                        if (valor != null)
                        {
                            valor = GetDateTime(valor);
                            permitido = true;
                        }
                        else
                            permitido = false;

                    }
                    if (propiedad.CanWrite & permitido)
                        propiedad.SetValue(datoMostrar, valor);
                }
                ((System.Collections.IList)datosLista).Add(datoMostrar);
            }
            return datosLista;
        }

        /// <summary>
        /// Describes the target's shape from its public properties. For a generic T the first
        /// generic argument is inspected, so List of X yields X's properties. Each DateTime
        /// property is recorded in camposFecha and mapped to string; other properties keep their
        /// type. Example: Id (int) and Fecha (DateTime) give Id to int and Fecha to string, with
        /// camposFecha holding Fecha. Two properties sharing a name would make Dictionary.Add
        /// throw.
        /// </summary>
        private static Dictionary<string, Type> ObtenerCampos<T>(out List<string> camposFecha)
        {
            Dictionary<string, Type> campos;
            var tipo = typeof(T);
            if (tipo.IsGenericType)
            {
                tipo = tipo.GetGenericArguments()[0];
            }
            var propiedades = tipo.GetProperties();
            camposFecha = new List<string>();
            campos = new Dictionary<string, Type>();
            foreach (var propiedad in propiedades)
            {
                if (propiedad.PropertyType == typeof(DateTime))
                {
                    camposFecha.Add(propiedad.Name);
                    campos.Add(propiedad.Name, typeof(string));
                }
                else
                {
                    campos.Add(propiedad.Name, propiedad.PropertyType);
                }
            }
            return campos;
        }

        /// <summary>
        /// Works on raw text, not parsed JSON. The text is split at every comma, and the part of
        /// each piece before its first colon is taken as the key. If that key contains any date
        /// field name, every '.' in the piece is removed. Example:
        /// {"Id":1,"Fecha":"2020-05-01T10:20:30.5"} splits into {"Id":1 and
        /// "Fecha":"2020-05-01T10:20:30.5"}, and the second piece becomes
        /// "Fecha":"2020-05-01T10:20:305"}.
        /// </summary>
        private static string QuitarFechasString(string response, List<string> camposFecha)
        {
            var campos = response.Split(",");
            var indiceCampos = 0;
            var indiceCamposNew = new List<int>();
            foreach (var campo in campos)
            {
                var campos2 = campo.Split(":");
                var campoNombre = campos2[0];
                // The test is a substring match, so a date field named Fecha also matches keys
                // such as FechaFin. Quotes or a leading brace in campoNombre do not prevent a
                // match.
                if (camposFecha.Exists(i => campoNombre.Contains(i)))
                {
                    indiceCamposNew.Add(indiceCampos);
                }
                indiceCampos++;
            }
            foreach (var indiceActualizar in indiceCamposNew)
            {
                // Removing the dot leaves the fraction digits right after the seconds, at index
                // 19, which is where GetDateTime looks for them.
                campos[indiceActualizar] = campos[indiceActualizar].Replace(".", "");
            }

            // The pieces are rejoined with the same comma, so the only change to the text is the
            // removed dots.
            response = string.Join(",", campos);
            return response;
        }

        /// <summary>
        /// Emits at run time a public class with one private backing field and one public property
        /// per dictionary entry. Each property's getter and setter read and write that field. Each
        /// call defines a separate in-memory, run-only assembly, so the returned type is new every
        /// time and nothing is cached. The type name is fixed, so types from different calls share
        /// a name but are distinct types.
        /// </summary>
        private static Type CreateTypeDynamic(Dictionary<string, Type> campos)
        {
            // An ASSEMBLY is only a container; it's not runnable. We need to create it:
            var assemblyName = new AssemblyName("tmpAssembly");
            AssemblyBuilder dynamicAssembly = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
            // A MODULE is just a container. We need to create it:
            ModuleBuilder module = dynamicAssembly.DefineDynamicModule("tmpModule");
            // A TYPE is what we want:
            TypeBuilder typeBuilder = module.DefineType("BindableRowCellCollection", TypeAttributes.Public);
            // Each entry's Key becomes a property name that Json.NET can match against the JSON
            // keys. Its Value becomes the property type, which is string for what were DateTime
            // properties of T.
            foreach (var campo in campos)
            {
                var nombreCampo = campo.Key;
                // A field
                #region
                var fieldBuilder = typeBuilder.DefineField("_" + nombreCampo, campo.Value, FieldAttributes.Private);

                var propertyBuilderName = nombreCampo;
                // The property takes the entry's type. Without the accessors attached below, it
                // could not be read or written.
                var propertyBuilder = typeBuilder.DefineProperty(propertyBuilderName, PropertyAttributes.None, campo.Value, new[] { campo.Value });

                // Second, we define the get and set accessor methods

                // ...the methods attributes
                const MethodAttributes getSetAtr = MethodAttributes.Public | MethodAttributes.HideBySig;

                // ...= the METHODS BODY
                // ...the Get METHOD
                MethodBuilder methodGet = typeBuilder.DefineMethod("get_value", getSetAtr, campo.Value, Type.EmptyTypes);
                ILGenerator gen = methodGet.GetILGenerator();
                // Getter body: load this, load the backing field and return it.
                gen.Emit(OpCodes.Ldarg_0);
                gen.Emit(OpCodes.Ldfld, fieldBuilder);
                gen.Emit(OpCodes.Ret);

                // ...the Set METHOD
                MethodBuilder methodSet = typeBuilder.DefineMethod("set_value", getSetAtr, null, new[] { campo.Value });
                ILGenerator setIl = methodSet.GetILGenerator();
                // Setter body: load this and the incoming value, then store the value in the
                // backing field.
                setIl.Emit(OpCodes.Ldarg_0);
                setIl.Emit(OpCodes.Ldarg_1);
                setIl.Emit(OpCodes.Stfld, fieldBuilder);
                setIl.Emit(OpCodes.Ret);
                // Attaches both emitted methods to the property, so reflection and the
                // deserializer can read and assign it.
                propertyBuilder.SetGetMethod(methodGet);
                propertyBuilder.SetSetMethod(methodSet);
                #endregion
            }
            // Finalizes the type. After this the builder can no longer be changed, and the
            // returned Type can be instantiated and deserialized into.
            var typeBuilt = typeBuilder.CreateType();
            return typeBuilt;
        }
        #endregion

    }
}
