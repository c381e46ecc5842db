namespace MesaUtilities
{
     /// <summary>
     ///  Used with MesaWorkEventArgs to share information with host.
     /// </summary>
    public delegate bool MesaPluginDataEvent(MesaWorkEventArgs mesaArgs);
}
