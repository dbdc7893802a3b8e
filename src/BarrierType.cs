namespace SolnoVo
{
    /// <summary>
    /// Barrier.type: Wood is the plain barrier, Spikes the upgraded forcefield.
    /// </summary>
    public enum BarrierType
    {
        Wood = 0,
        Spikes = 1
    }
}
