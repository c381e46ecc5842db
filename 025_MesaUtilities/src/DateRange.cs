namespace MesaUtilities 
{
    public enum DateRange
    {
        Invalid = 0,
        ThisHour = 1,
        ThisDay = 2,
        ThisWeek = 3,
        ThisMonth = 4,
        ThisQuarter = 5,
        ThisYear = 6,
        LastHour = 7,
        LastDay = 8,
        LastWeek = 9,
        LastMonth = 10,
        LastQuarter = 11,
        LastYear = 12,
        FirstQuarter = 13,
        SecondQuarter = 14,
        ThirdQuarter = 15,
        FourthQuarter = 16,
        DateRange = 17,
        All = 18,
        Wildcard = 19,
        NextHour = 20,
        NextDay = 21,
        NextWeek = 22,
        NextMonth = 23,
        NextQuarter = 24,
        NextYear = 25,
        Past = 26,
        Future = 27,
        TodayAndFuture = 28,
        TodayAndPast = 29,
        Custom = 30
    }
}
