/*
 * Event handler signature that receives AceApplicationEventArgs.
 */
namespace Solvelin.Ace.UI
{
	public delegate void AceApplicationEventHandler(object sender, AceApplicationEventArgs e);
}
