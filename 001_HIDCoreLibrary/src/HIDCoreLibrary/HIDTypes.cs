/*
 * Shared types for the HID protocol. IHIDCommand is what a request exposes (its bytes), and
 * IHIDEventData marks a parsed reply. Byte-backed enums name the field values that are sent and
 * received. Each event struct pairs a CommandClass and CommandId constant with the values read
 * from a reply, most often a HIDStatus result. Enum values stand for frame bytes through casts
 * (the example casts parsed numbers to PortID and PortCtrl), so changing a member's number changes
 * what is sent or read.
 */
using System;

namespace HIDCoreLibrary
{
    /// <summary>
    /// What every command struct and HIDPacket share: the bytes sent to the device.
    /// </summary>
    public interface IHIDCommand
    {
        byte[] ToByteArray();
    }

    /// <summary>
    /// What HIDParser.ParseHIDResponseData returns for a reply frame.
    /// </summary>
    public interface IHIDEventData
    {
    }

    /// <summary>
    /// Reply status byte, the first byte of a reply frame.
    /// </summary>
    public enum HIDStatus : byte
    {
        /// <summary>
        /// Only 0x00 and 0x01 have names. Any other status byte cast to HIDStatus keeps its number
        /// and prints as that number.
        /// </summary>
        CommandSuccessful = 0x00,
        CommandFailure = 0x01,
    }

    public enum DeviceMode : byte { Normal = 0x00, Factory = 0x01 }

    public enum DeviceReset : byte { SoftReset = 0x00, FactoryReset = 0x01 }

    public enum MACType : byte { LAN = 0x00, WiFi = 0x01 }

    /// <summary>
    /// Numbering starts at None = 0, so (PortID)3 is Port3 and Port12 is 12. A byte above 12 casts
    /// to an unnamed value.
    /// </summary>
    public enum PortID : byte { None = 0x00, Port1, Port2, Port3, Port4, Port5, Port6, Port7, Port8, Port9, Port10, Port11, Port12 }

    public enum PortCtrl : byte { Off = 0x00, On = 0x01 }

    /// <summary>
    /// Counts up from 0 in declaration order: PID_VID 0, ManufacturerString 1, ProductString 2,
    /// EDID 3, PD 4.
    /// </summary>
    public enum ConnectedDeviceType : byte { PID_VID = 0x00, ManufacturerString, ProductString, EDID, PD }

    /// <summary>
    /// Numbered as HIDParser.ParsePortAttribute's table.
    /// </summary>
    public enum PortType : byte
    {
        /// <summary>
        /// There is no member for 0, so an unset PortType (default 0) has no name.
        /// </summary>
        USBA = 1,
        USBC = 2,
        ThunderboltUp = 3,
        ThunderboltDown = 4,
        HDMI = 5,
        DisplayPort = 6,
        AudioJack = 7,
        LAN_standard = 8,
        LAN_vPro = 9,
        LAN_WiFi = 10,
    }

    /// <summary>
    /// First payload byte of GetDockAttributeCmd: 0x00 device attributes, 0x01 one port.
    /// </summary>
    public enum AttributeType : byte { Device = 0x00, PortAttribute = 0x01 }

    public enum FeatureSupport : byte { None = 0x00, Supported = 0x01 }

    public enum DockIoTCfg : byte
    {
        /// <summary>
        /// Members after this one count up by one in declaration order, so Mac_Addr_RSSI is 0x10.
        /// Inserting or reordering a member shifts every later value. The example parses these by
        /// name, so renaming breaks its command line.
        /// </summary>
        ProvisionStateGet = 0x00,
        ConnectionType,
        WIFISSID,
        WIFIPassword,
        WIFIRootCA,
        WIFIClientCA,
        WIFIClientKey,
        WIFIClientKeyPassword,
        ProvisionToken,
        EAPIdentify,
        EAPUserPassword,
        ProvisionPublickey,
        ProvisionURL_Base,
        ProvisionFlowCtrl,
        FW_Version,
        IoT_Module_SN,
        Mac_Addr_RSSI,
    }

    public enum ProvisionURLType : byte { NA = 0x00, Provision, Cloud }

    public enum ProvisionStatus : byte { NotProvisioned = 0x00, Provisioning, Provisioned }

    public enum InternetStatus : byte { Disconnected = 0x00, Connected }

    public enum CloudRegisterState : byte { Unregistered = 0x00, Registered }

    public enum InternetConnectionType : byte { None = 0x00, LAN, WiFi }

    public enum Provision_State_Code : byte { NA = 0x00, Start, InProgress, Done, Error }

    public enum Provision_Status_Param1 : byte { Running = 0x00, Success, Fail }

    public enum VendorID : byte { Default = 0x00 }

    /// <summary>
    /// What GetDockAttributeCmd reads: device attributes use totalPortNum and FeatureSupport, a
    /// port attribute uses targetPortNum and portType.
    /// </summary>
    public struct DockAttributePara
    {
        public AttributeType attributeType;
        public byte totalPortNum;
        public FeatureSupport FeatureSupport;
        public byte targetPortNum;
        /// <summary>
        /// Left at its default, this field is 0, which PortType does not name.
        /// </summary>
        public PortType portType;
    }

    public struct SetSerialNumberEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        /// <summary>
        /// The command id alone does not identify a reply: SetDockPortCtrlEvevnt also uses 0x03,
        /// under class 0x0E. The CommandClass/CommandId pair tells them apart.
        /// </summary>
        public const byte CommandId = 0x03;
        public HIDStatus Result { get; set; }
    }

    public struct GetDeviceModeEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x84;
        public DeviceMode mode { get; set; }
    }

    public struct GetDeviceEditionEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x86;
        public byte EditionValue { get; set; }
        public byte Layout { get; set; }
        public VendorID vendorID { get; set; }
    }

    public struct SetDeviceResetEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x09;
        public HIDStatus Result { get; set; }
    }

    public struct SetUUIDEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x14;
        public HIDStatus Result { get; set; }
    }

    public struct GetProductionTimestampEvent : IHIDEventData
    {
        public const byte CommandClass = 0x0A;
        /// <summary>
        /// The get and set timestamp ids in class 0x0A differ only by bit 0x80: 0xC1 = 0x41 | 0x80.
        /// </summary>
        public const byte CommandId = 0xC1;
        /// <summary>
        /// Each field is a single byte (0-255), so Year cannot hold a four-digit year.
        /// </summary>
        public byte Year { get; set; }
        public byte Month { get; set; }
        public byte Day { get; set; }
        public byte Hour { get; set; }
        public byte Min { get; set; }
    }

    public struct SetProductionTimestampEvent : IHIDEventData
    {
        public const byte CommandClass = 0x0A;
        public const byte CommandId = 0x41;
        public HIDStatus Result { get; set; }
    }

    public struct SetDockPortCtrlEvevnt : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x03;
        public HIDStatus Result { get; set; }
    }

    public struct SetDockIoTConfigureEvevnt : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x06;
        public HIDStatus Result { get; set; }
    }

    /// <summary>
    /// What the parser returns for a reply it does not handle.
    /// </summary>
    public struct NoDataForTest : IHIDEventData
    {
    }
}
