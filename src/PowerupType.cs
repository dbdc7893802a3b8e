namespace SolnoVo
{
    /// <summary>
    /// Powerup.type, which is also the pickup's frame index.
    /// </summary>
    public enum PowerupType
    {
        Spreader = 0,
        Rockets = 1,
        Laser = 2,
        Shield = 3,
        Money = 4,
        SlowMotion = 5,
        Bomb = 6,
        HealthAid = 7
    }
}
