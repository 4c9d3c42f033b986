/// <summary>
/// Shared enumerations for armies (None is -1, White is 0), game modes, languages and piece types.
/// </summary>
public enum E_Army {
    None = -1,
    White,
    Black,
    Grey
}

public enum E_GameMode
{
    FirstBlood,
    LastManStanding,
    HotSeat
}

public enum E_Language
{
    English,
    French
}

public enum E_PieceType
{
    Pawn,
    Knight,
    Bishop,
    Rook,
    Queen,
    King
}
