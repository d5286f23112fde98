/// <summary>
/// Collects enums used across scenes; carrier values are plain integer codes, and in CarrierMexico
/// NEXTEL and IUSACELL share one value, so that value cannot be turned back into a single name.
/// </summary>
public enum BottleState {IDLE, MOVE_UP, STAY, MOVE_DOWN}

public enum CarrierBrasil
{
    NEXTEL = 17
}

public enum CarrierElSalvador
{
    TIGO = 18,
    CLARO = 37,
    DIGICEL = 33
}

public enum CarrierGuatemala
{
    TIGO = 13,
    CLARO = 36
}

public enum CarrierHonduras
{
    TIGO = 26
}

public enum CarrierMexico
{
    AT_and_T = 6,
    TELCEL = 50,
    NEXTEL = 17,
    IUSACELL = 17,
    MOVISTAR = 0
}

public enum CarrierPanama
{
    CLARO = 0,
    DIGICEL = 30
}

public enum CarrierRepublicaDominicana
{
    CLARO = 27,
    ORANGE = 21,
    VIVA = 7
}

public enum Country
{
    MEXICO = 1,
    BRASIL = 2,
    REPUBLICA_DOMINICANA = 3,
    HONDURAS = 4,
    EL_SALVADOR = 5,
    GUATEMALA = 6,
    PANAMA = 7
}

public enum SelectableType {TAP_INTERACTABLE, TIME_INTERACTABLE}
