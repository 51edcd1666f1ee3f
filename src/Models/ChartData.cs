/*
 * Holds one time-series point, which the line component turns into an [x, y] pair.
 */
namespace BlazorClient.Client.Models
{
    public class ChartData
    {
        public double Timestamp { get; set; }
        public double Value { get; set; }
    }
}
