namespace TeleportSpots
{
    /// <summary>
    /// The map pin icon's artwork, one character per pixel, top row first.
    ///
    /// K outline, R pin, r shade, p highlight, W white, Y yellow, . clear.
    /// </summary>
    internal static class Icon
    {
        /// <summary>
        /// Sixteen rows of sixteen characters each. An edit must keep every row the same length and
        /// use only the letters listed above.
        /// </summary>
        public static readonly string[] Pixels = new string[]
        {
            "................",
            "......KKKK......",
            "....KKRRRRKK....",
            "...KRpRRRRRRK...",
            "..KRRRRWWRRRRK..",
            "..KRRRWWWWRRRK..",
            "..KRRRWWWWRRrK..",
            "..KRRRRWWRRRrK..",
            "...KRRRRRRRrK...",
            "..Y.KRRRRRrK....",
            ".YYY.KRRRrK.....",
            "..Y...KRrK..Y...",
            ".......KK..YYY..",
            "............Y...",
            "................",
            "................",
        };
    }
}
