namespace SolnoVo
{
    /// <summary>
    /// The mode of play held in Game1.gameType: Defense guards the bunker, Survival guards the
    /// players themselves.
    /// </summary>
    public enum GameType
    {
        Defense = 0,
        Survival = 1
    }
}
