/*
 * Handler delegate and argument type for a failed-validation event; the arguments carry no data
 * beyond EventArgs.
 */
namespace JALVIVIK.Windows.Forms
{
	public delegate void ValidateFailedEventHandler(object sender, ValidateFailedEventArgs args);
	public class ValidateFailedEventArgs : System.EventArgs {}

}
