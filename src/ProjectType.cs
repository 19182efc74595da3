/// <summary>
/// Kinds of project, from the lowest to the highest: Sira (three in sequence), Fifty (four in
/// sequence), Hundred (five in sequence or four of a kind) and Fourhundred (four aces in Sun).
/// </summary>
public enum ProjectType
{
    Sira,
    Fifty,
    Hundred,
    Fourhundred
}
