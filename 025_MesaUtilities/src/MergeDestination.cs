namespace MesaUtilities
{
    public enum MergeDestination
    {
        File,
        Email
    }
}
