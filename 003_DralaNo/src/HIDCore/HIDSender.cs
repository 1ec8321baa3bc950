namespace DralaNo.HIDCore;

/// <summary>
/// The requests the button-definition page sends, built by HIDManager and written by
/// USBHIDManager.
/// </summary>
public static class HIDSender
{
    public static Task GetDeviceInfo(byte field)
        => USBHIDManager.SendData(HIDManager.BuildGetDeviceInfo(field));

    public static Task GetButtonDefinition(byte controlId, DeviceEventTrigger trigger)
        => USBHIDManager.SendData(HIDManager.BuildGetButtonDefinition(controlId, trigger));

    public static Task SetButtonDefinition(byte controlId, DeviceEventTrigger trigger, DeviceActionValue function, string hotKey)
        => USBHIDManager.SendData(HIDManager.BuildSetButtonDefinition(controlId, trigger, function, hotKey));
}
