// The values are the saved type codes and the ringImage indexes.
public enum RingType
{
    Regular,
    Rainbow,
    Stone,
    CrackedStone,
    Bomb
}
