/*
 * Builds one empty Highcharts series per given name, all of the same chart type and on the first
 * y-axis, with markers off. Each series' colour comes from SerieColors.Color at the same index.
 * Callers fill the empty Data lists afterwards.
 */
using Allegiance.Blazor.Highcharts.Options;
using System.Collections.Generic;

namespace BlazorClient.Client.Utils
{
    public static class ChartUtils
    {
        public static List<SeriesElement> CreateSerieList(List<string> seriesName, string type)
        {
            List<SeriesElement> seriesManage = new List<SeriesElement>();
            for (int i = 0; i < seriesName.Count; i++)
            {
                // Names past the end of the palette are dropped, not wrapped around. With 3
                // colours and 5 names, only the first 3 series are returned.
                if(i < SerieColors.Color.Length)
                {
                    var serieManage = new SeriesElement()
                    {
                        Type = type,
                        Data = new List<object>(),
                        YAxis = 0,
                        Color = SerieColors.Color[i] ?? "",
                        Name = seriesName[i],
                        Marker = new Marker()
                        {
                            Enabled = false,
                        }
                    };

                    seriesManage.Add(serieManage);
                }
            }

            return seriesManage;
        }
    }

}
