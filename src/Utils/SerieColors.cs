namespace BlazorClient.Client.Utils
{
    /// <summary>
    /// Palette for chart series, taken in order by series number.
    /// </summary>
    public static class SerieColors
    {
        public static readonly string[] Color =
        {
            "#4e9af1", "#f1a14e", "#5fd38d", "#e05d5d", "#b07cf0",
            "#f0d24e", "#4ed8e0", "#f07cc4", "#9aa5b1", "#8bd34e"
        };
    }
}
