/// <summary>
/// Pairs a level number with its star count.
/// </summary>
public struct LevelProgress
{
    public int level;
    public int starCount;

}
