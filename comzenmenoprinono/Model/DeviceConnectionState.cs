/*
 * Lists the connection states a device can be in, NotConnected through Idle.
 */
namespace com.zenmeno.prinono.Model
{
    public enum DeviceConnectionState
    {
        NotConnected,
        Connected,
        Connecting,
        Idle
    }
}
