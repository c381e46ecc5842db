namespace MesaUtilities
{
     /// <summary>
     ///  Used with MesaWorkEventArgs to do work in the host.
     /// </summary>
    public delegate void MesaDataEventHandler(MesaWorkEventArgs mesaArgs);
}
