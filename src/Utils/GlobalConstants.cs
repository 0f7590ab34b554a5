namespace Utils
{
    /// <summary>
    /// World units are pixels of the reference level art.
    /// </summary>
    public static class GlobalConstants
    {
        public const float FixedDeltaTime = 0.02f;
        public const int LevelWidthInPixels = 2048;
        public const int LevelHeightInPixels = 1536;
        public const float DefaultMinWaterLevel = 100f;
    }
}
