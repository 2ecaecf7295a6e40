/*
 * UPnP discovery progress: still discovering, not available, or available.
 */
namespace Lidgren.Network
{
	public enum UPnPStatus
	{
		Discovering,
		NotAvailable,
		Available
	}
}
