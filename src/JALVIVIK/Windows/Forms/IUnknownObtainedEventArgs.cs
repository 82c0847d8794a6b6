/*
 * Declares a handler delegate and an event-argument type that carries no data beyond EventArgs.
 */
namespace JALVIVIK.Windows.Forms
{
	public delegate void IUnknownObtainedEventHandler(object sender, IUnknownObtainedEventArgs args);
	public class IUnknownObtainedEventArgs : System.EventArgs {}

}
