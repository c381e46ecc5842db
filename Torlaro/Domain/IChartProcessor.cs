using Models;

namespace Domain
{
    /// <summary>  Exposes methods for configuring chart processors to work with a variety of chart libraries </summary>
    public interface IChartProcessor
    {
        // Using as an object, I know this is a bit of a code smell, but it also provides the most flexibility when supporting
        // diferent chart serialization frameworks (i.e. we don't need to specify that we return a JObject)
        object PrepareChartModel(CBChartResponse chartInformation);
    }
}
