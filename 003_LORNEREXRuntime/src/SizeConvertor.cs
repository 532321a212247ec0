/// <summary>
/// Converts sizes between game and Unity units at a fixed ratio of 5 to 1.
/// </summary>
public static class SizeConvertor
{
    private const float Scale = 5f;

    public static float ConvertGameSizeToUnity(float size)
    {
        return size / Scale;
    }

    public static float ConvertUnitySizeToGame(float size)
    {
        return size * Scale;
    }
}
