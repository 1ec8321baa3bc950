/*
 * Enumerations of fixed numeric codes for device input triggers, HID command bytes, data types,
 * log areas and button actions; the explicit values are the codes themselves, so renumbering a
 * member changes the value it stands for.
 */
using System.Text.Json;

namespace DralaNo
{
    public enum DeviceEventTrigger
    {
        Pressed = 1,
        LongPressed = 2,
        CW_Rotation = 3,
        CCW_Rotation = 4
    }

    /// <summary>
    /// Byte-backed so each code fits in one byte; each response code is its request plus 128,
    /// setting the top bit, e.g. GetDeviceInfo 1 becomes RespGetDeviceInfo 129.
    /// </summary>
    public enum HIDCommand : byte
    {
        GetDeviceInfo = 1,
        ControlState = 2,
        SetLEDColor = 3,
        SetHostOS = 4,
        SetButtonDefinition = 5,        
        GetButtonDefinition = 6,

        SetMuteState = 7,

        KeepAlive = 112,

        RespGetDeviceInfo = 128 + 1,
        RespControlState = 128 + 2,
        RespSetLEDColor = 128 + 3,
        RespSetHostOS = 128 + 4,
        RespSetButtonDefinition = 128 + 5,
        RespGetButtonDefinition = 128 + 6,

        HardwareButtonEvent = 224,
        MuteStateNotification = 225,
        
        ErrorPacket = 255,
    }

    public enum DataType
    {
        ModelName = 1,
        SerialNumber = 2,
        ManufactureDate = 3,

        DeviceButtonDefine = 4,
    }

    public enum LogArea
    {
        General = 0,
        Meeting = 1,
        HID = 2,
        Firmware = 3,
        Speaker = 4,
    }

    public enum DeviceActionValue
    {
        None = 0,
        MicMute = 1,
        SpeakerOnOff = 2,
        DisplayOnOff = 3,
        HotKey = 4,
        Screenshot = 5
    }
}
