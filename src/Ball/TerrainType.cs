/// <summary>
/// Ground kinds under the ball; their values index the landing effects.
/// </summary>
public enum TerrainType
{
    Grass,
    Sand,
    Ice
}
