namespace MesaUtilities
{
    public enum MergeDestination
    {
        File,
        Email,
        HardCopy,

        // Other names the callers use.
        Local = File
    }
}
