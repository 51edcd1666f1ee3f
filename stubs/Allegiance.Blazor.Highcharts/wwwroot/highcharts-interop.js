// Stand-in for the Highcharts wrapper's script: the two calls the wrapper makes, done with the
// real Highcharts.
window.highchartsInterop = {
    renderChart: function (containerId, chartJson) {
        Highcharts.chart(containerId, JSON.parse(chartJson));
    },
    setSeriesData: function (containerId, index, dataJson) {
        const container = document.getElementById(containerId);
        const chart = Highcharts.charts.find(c => c && c.renderTo === container);
        if (chart && chart.series[index]) {
            chart.series[index].setData(JSON.parse(dataJson));
        }
    }
};
