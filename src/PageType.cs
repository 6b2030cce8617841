/*
 * Enumerates the four app page kinds, covering account entry, the dashboard and ordering.
 */
namespace AgricultureApp
{
    public enum PageType
    {
        Login,
        Register,
        Dashboard,
        OrderItem
    }
}
