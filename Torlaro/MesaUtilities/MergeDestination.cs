namespace MesaUtilities
{
    public enum MergeDestination
    {
        File,
        Email,

        // Other names the callers use.
        Local = File,
        HardCopy = File
    }
}
