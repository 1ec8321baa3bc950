/*
 * Defines the values HIDParser returns for dock HID responses: a raw header-plus-payload record,
 * one event type per command, and attribute records for dock ports. Each response type that
 * HIDParser builds carries CommandClass and CommandId constants equal to the keys ProcessCommand
 * switches on to produce it. Most types are structs, so callers receive copies.
 * GetDockIoTConfigureEvevt is a class that holds either decoded provisioning status or one chunk
 * of a longer IoT setting. HIDID gives devices a sort order.
 */
using System;
using System.Collections.Generic;

namespace HIDCoreLibrary
{
    /// <summary>
    /// Mirrors the six header bytes of a response (status, size, class, id, flag, reserved),
    /// followed by exactly DataSize payload bytes copied out of the raw report.
    /// </summary>
    public struct HIDEvent
    {
        public HIDStatus Status { get; set; }
        public byte DataSize { get; set; }
        public byte CommandClass { get; set; }
        public byte CommandId { get; set; }
        public byte Flag { get; set; }
        public byte Reserved { get; set; }
        public byte[] Payload { get; set; }

        // Optional: Override ToString() for debugging purposes
        public override string ToString()
        {
            // Payload must be set, because BitConverter.ToString throws on null. Bytes print as
            // spaced hex, e.g. {0x01, 0xAB} gives "01 AB".
            return $"Status: {Status}, DataSize: {DataSize}, CommandClass: 0x{CommandClass:X2}, CommandId: 0x{CommandId:X2}, Flag: 0x{Flag:X2}, Reserved: 0x{Reserved:X2}, Payload: {BitConverter.ToString(Payload).Replace("-", " ")}";
        }
    }

    /// <summary>
    /// HIDParser returns this either with the five provisioning status fields filled or with one
    /// chunk of a setting value in Payload_Data. For chunked values the caller joins successive
    /// results using DataOffset and Finish.
    /// </summary>
    public class GetDockIoTConfigureEvevt : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x86;
        public DockIoTCfg dockIoTCfg;
        public ProvisionStatus provisionStatus;
        public InternetStatus internetStatus;
        public CloudRegisterState cloudRegisterState;
        public InternetConnectionType connectionType;
        public byte[,] ByteArray;
        public string publicKey;

        public HIDStatus Result;
        /// <summary>
        /// HIDParser never assigns these string fields; it returns each chunk's raw bytes in
        /// Payload_Data instead.
        /// </summary>
        public string WIFI_SSID;
        public string WIFI_Password;
        public string WIFI_RootCA;
        public string WIFI_ClientCA;
        public string WIFI_ClientKey;
        public string WIFI_ClientKeyPassword;
        public string WIFI_ProvisionToken;
        public string ProvisionURL;
        public string EAP_Identify;
        public string EAP_User_Password;
        public string IoTFWVersion;
        public string IoTModuleSN;
        public string WifiMac_RSSI;

        /// <summary>
        /// This is the position just past this chunk within the whole value (chunk offset plus
        /// chunk length). Finish becomes true once it reaches the announced total size.
        /// </summary>
        public int DataOffset;
        public bool Finish;
        public byte[] Payload_Data;
    }

    /// <summary>
    /// This type is keyed by ReportID, Type and Event constants rather than by a command class and
    /// id like the other event types here.
    /// </summary>
    public struct Get_ProvisionStateUpdate_Note : IHIDEventData
    {
        public const byte ReportID = 0x04;
        public const byte Type = 0x02;
        public const byte Event = 0xE2;

        public Provision_State_Code State_Code;
        public Provision_Status_Param1 State_Param1;
        public int State_Param2_N;
        public int State_Param3_N;

        /// <summary>
        /// This is a struct parameterless constructor, so new Get_ProvisionStateUpdate_Note()
        /// yields NA and Running with both counters at zero. default(Get_ProvisionStateUpdate_Note)
        /// bypasses it and leaves every field zeroed.
        /// </summary>
        public Get_ProvisionStateUpdate_Note()
        {
            State_Code = Provision_State_Code.NA;
            State_Param1 = Provision_Status_Param1.Running;
            State_Param2_N = 0;
            State_Param3_N = 0;
        }

        /// <summary>
        /// Copies all four state fields from another note.
        /// </summary>
        public Get_ProvisionStateUpdate_Note(Get_ProvisionStateUpdate_Note get_ProvisionStateUpdate_Note)
        {
            State_Code = get_ProvisionStateUpdate_Note.State_Code;
            State_Param1 = get_ProvisionStateUpdate_Note.State_Param1;
            State_Param2_N = get_ProvisionStateUpdate_Note.State_Param2_N;
            State_Param3_N = get_ProvisionStateUpdate_Note.State_Param3_N;
        }
    }

    public struct GetPortConnectedInforEvevt : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x84;

        /// <summary>
        /// Each HIDParser routine that builds this event fills just one of these strings and leaves
        /// the others null.
        /// </summary>
        public string PID_VID { get; set; }
        public string ManufacturerString { get; set; }
        public string ProductString { get; set; }
        public string EDID { get; set; }
        public string PD { get; set; }
    }

    public struct GetFirmwareVersionEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x81;

        public string Version { get; set; }
    }

    public struct GetHardwareVersionEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x82;
        public string Version { get; set; }
    }

    public struct GetSerialNumberEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x83;
        public string SN { get; set; }
    }

    public struct GetDeviceNameEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x88;
        public string DeviceName { get; set; }
    }

    public struct GetPortStatusEvent : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x82;

        /// <summary>
        /// HIDParser fills only PortStatuses; this tuple stays at its default.
        /// </summary>
        public (string PortNumber, string PortStatus) PortStatus { get; set; }
        /// <summary>
        /// Keys are port numbers as "0xNN" hex strings and values are "Connected" or
        /// "Disconnected". The internal setter limits writes to this library.
        /// </summary>
        public Dictionary<string, string> PortStatuses { get; internal set; }
    }

    public struct GetUUIDEvent : IHIDEventData
    {
        public const byte CommandClass = 0x00;
        public const byte CommandId = 0x94;
        public string UUID { get; set; }
    }

    public struct GetMacAddrEvent : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x88;

        /// <summary>
        /// type comes from payload byte 0. MACAddr is six bytes as colon-separated uppercase hex.
        /// RSSI is the raw byte that follows them.
        /// </summary>
        public MACType type { get; set; }
        public string MACAddr { get; set; }
        public byte RSSI { get; set; }
    }

    public struct SetMacAddrEvent : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x08;

        public string MACAddr { get; set; }
    }

    public struct DPHubAttribute
    {
        /// <summary>
        /// MaxFrequency is a 16-bit value built from a low and a high byte. PDHubVersion is the raw
        /// version byte.
        /// </summary>
        public int MaxFrequency { get; set; }
        public int PDHubVersion { get; set; }
    }

    public struct PDAttribute
    {
        public bool TSD { get; set; }   // PD FaultStatus TSD (Bit 5)
        public bool UVP { get; set; }   // PD FaultStatus UVP (Bit 4)
        public bool RCP { get; set; }   // PD FaultStatus RCP (Bit 3)
        public bool SCP { get; set; }   // PD FaultStatus SCP (Bit 2)
        public bool OCP { get; set; }   // PD FaultStatus OCP (Bit 1)
        public bool OVP { get; set; }   // PD FaultStatus OVP (Bit 0)

        /// <summary>
        /// Set from byte 0 of the PD detail block by HIDParser.ParsePDDetails.
        /// </summary>
        public byte DPVersion { get; set; }
        /// <summary>
        /// Both power values are read as unsigned 16-bit numbers, so they range from 0 to 65535.
        /// </summary>
        public int deliveryPowerMax { get; set; }
        public int powerAdaptorInput { get; set; }
    }

    public struct USBPortAttribute
    {
        /// <summary>
        /// AlwaysOnFlag holds bit 4 and USBDFPFlag holds bit 5 of the second detail byte exactly as
        /// set. USBSpeed is a label such as "10Gbps", or "Reserved" for unknown codes.
        /// </summary>
        public bool AlwaysOnFlag { get; set; } // 1: NO, 0: Yes, Support Always ON
        public bool USBDFPFlag { get; set; } // 1: Host, 0:Device
        public byte USBVersion { get; set; } // USB Version: x.0
        public string USBSpeed { get; set; } // USB Speed
    }

    public struct LANAttribute
    {
        /// <summary>
        /// Formatted as the link speed number followed by " Mbps", e.g. "1000 Mbps".
        /// </summary>
        public string SpeedValue { get; set; }   // LAN support Speed
    }

    /// <summary>
    /// Each HIDParser routine fills one group here and leaves the rest null or zero. That group is
    /// either ModelString with AttributeType and featureSupport, or Attribute alone, or a
    /// one-element list of a single port attribute kind.
    /// </summary>
    public struct GetDockAttributeEvent : IHIDEventData
    {
        public const byte CommandClass = 0x0E;
        public const byte CommandId = 0x81;

        public byte AttributeType { get; set; }
        public string Attribute { get; set; }
        public string ModelString { get; set; }
        public FeatureSupport featureSupport { get; set; }
        public List<USBPortAttribute> USBPortAttributes { get; set; }
        public List<PDAttribute> PDAttributes { get; set; }
        public List<DPHubAttribute> DPHubAttributes { get; set; }
        public List<LANAttribute> LANAttributes { get; set; }
    }
    /// <summary>
    /// Orders devices by VID, then PID, then DeviceID using string CompareTo. DeviceID must be
    /// non-null when VID and PID tie, or a NullReferenceException is thrown.
    /// </summary>
    public struct HIDID : IComparable<HIDID>
    {
        public int VID { get; set; }
        public int PID { get; set; }
        public string DeviceID { get; set; }

        public int CompareTo(HIDID other)
        {
            if (VID != other.VID) return VID.CompareTo(other.VID);
            if (PID != other.PID) return PID.CompareTo(other.PID);
            return DeviceID.CompareTo(other.DeviceID);
        }

        public override string ToString()
        {
            // Pads each id to four hex digits, e.g. VID 0x45E and PID 0x7A give "0x045E&0x007A, "
            // followed by the device id.
            return $"0x{VID:X4}&0x{PID:X4}, {DeviceID}";
        }
    }
}
