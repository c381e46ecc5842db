/*
 * Declares the handler signature for events that carry PlugInChangedEventArgs.
 */
namespace Host
{
	public delegate void PlugInChangedEventHandler(object sender, PlugInChangedEventArgs e);
}
