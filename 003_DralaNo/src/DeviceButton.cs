/*
 * Holds per-button settings: each DeviceButton keeps one ButtonConfig, an action plus hotkey text,
 * for every DeviceEventTrigger value.
 */
namespace DralaNo;

public class ButtonConfig
{
    public DeviceActionValue Function { get; set; }
    public string HotKey { get; set; } = "";
}

public class DeviceButton
{
    public string Id { get; set; }
    public byte CapabilityMask { get; set; } = 0xFF;
    // Mapping button actions based on events.
    public Dictionary<DeviceEventTrigger, ButtonConfig> Actions { get; set; } = new();

    public DeviceButton(string id, byte mask = 0xFF)
    {
        Id = id;
        CapabilityMask = mask;
        // Gives every trigger its own empty config, so looking up Actions[trigger] on a new button
        // never misses.
        foreach (DeviceEventTrigger trigger in Enum.GetValues(typeof(DeviceEventTrigger)))
        {
            Actions[trigger] = new ButtonConfig();
        }
    }
}
