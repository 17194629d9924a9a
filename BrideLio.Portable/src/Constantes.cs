/// <summary>
/// Status and category enumerations with no explicit values, so each member's underlying int is its
/// position from 0. For example, DiasSemana runs from DOMINGO = 0 to SABADO = 6, the same order as
/// System.DayOfWeek.
/// </summary>
public enum DiasSemana
{
    DOMINGO,
    LUNES,
    MARTES,
    MIERCOLES,
    JUEVES,
    VIERNES,
    SABADO
}

public enum Estatus
{
    Activo,
    Inactivo
}

public enum EstatusCita
{
    Activo,
    Espera,
    Cancelado
}

public enum EstatusDocumento
{
    Solicitado,
    Enviado,
    Cancelado,
    Visto,
    Descargado
}

public enum EstatusPassword
{
    Activo,
    Inactivo,
    Temporal,
    Bloqueado
}

public enum EstatusPostulante
{
    Activo,
    Cancelado
}

public enum EstatusTemperatura
{
    Alta,
    Normal,
    Baja
}

public enum EstatusVacante
{
    Activo,
    Ocupado,
    Cancelado,
    Espera
}

public enum TipoSugerencia
{
    Sugerencia,
    Queja,
    Otra
}
