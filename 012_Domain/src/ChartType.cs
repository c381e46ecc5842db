namespace Mesa
{
    /// <summary>
    /// The chart styles a chart's settings name; FlotChartProcessor maps each to a Flot layout.
    /// </summary>
    public enum ChartType
    {
        vertBarChart,
        vertStackedBarChart,
        summaryVertBarChart,
        summaryVertStackedBarChart,
        horzBarChart,
        horzStackedBarChart,
        salesFunnelChart,
        salesFunnelStackedChart,
        funnelChart,
        funnelStackedChart,
        summaryHorzBarChart,
        summaryHorzStackedBarChart,
        lineChart,
        filledLine,
        velocityChart,
        filledLineVelocity,
        groupLineChart,
        groupFilledLineChart,
        lineAreaChart,
        lineAreaChartGroup,
        xyScatter,
        xyScatterGroup,
        xyLine,
        xyGroupLine,
        pieChart,
        funnelLargeStrongChart,
        donutChart,
        largeStrongDonutChart,
        pyramidChart,
        priorityPyramid,
        waspProductionChart,
        pyramidSectionRounded,
        priorityPyramidLeak
    }
}
