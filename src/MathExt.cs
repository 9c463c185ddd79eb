public static class MathExt
{
    /// <summary>
    /// Minutes, seconds and hundredths, truncated: 83.456 gives "1:23.45".
    /// </summary>
    public static string formatTime(float seconds)
    {
        int hundredths = (int)(seconds * 100);
        return string.Format("{0}:{1:00}.{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
    }
}
