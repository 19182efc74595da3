/// <summary>
/// Outcome of a played round for the side that took the contract.
/// </summary>
public enum RoundResult
{
    WON_CONTRACT,
    FAILED_CONTRACT
}
