/*
 * Decodes raw HID response reports from a dock into typed event objects. ParseHIDResponseData
 * checks the six-byte header against the declared payload size and copies header and payload into
 * an HIDEvent. ProcessCommand then branches on command class, command id and, for some commands, a
 * selector byte in the payload, and picks a helper that reads fixed offsets. Combinations with no
 * matching case yield a NoDataForTest object rather than an exception. Multi-part IoT settings
 * come back one chunk per call with offset, total and finish markers, and the class keeps no state
 * between calls, so the caller must join the chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HIDCoreLibrary
{
    public static class HIDParser
    {
        /// <summary>
        /// Primary method to parse data from HID response.
        /// </summary>
        /// <param name="data">Raw data byte array</param>
        /// <returns>Parsed event data as an object implementing IHIDEventData</returns>
        public static IHIDEventData ParseHIDResponseData(byte[] data)
        {
            // This runs first so that the header reads and the payload copy stay inside the array.
            ValidateData(data);

            // Extract basic fields from the data
            var eventData = new HIDEvent
            {
                Status = (HIDStatus)data[0],
                DataSize = data[1],
                CommandClass = data[2],
                CommandId = data[3],
                Flag = data[4],
                Reserved = data[5],
                Payload = ExtractPayload(data)
            };

            // Parse specific command type
            return ProcessCommand(eventData, data);

        }

        private static void ValidateData(byte[] data)
        {
            // Six bytes is the header alone, and the payload must fit after it: with DataSize 10
            // the array needs at least 16 bytes. Bytes beyond that are allowed and ignored.
            if (data == null || data.Length < 6)
                throw new ArgumentException("Invalid HID data: insufficient length.");

            byte dataSize = data[1];
            if (data.Length < 6 + dataSize)
                throw new ArgumentException("Invalid HID data: specified DataSize exceeds actual data length.");
        }

        /// <summary>
        /// Copies exactly DataSize bytes starting after the header, so padding past the declared
        /// payload never reaches the helpers. DataSize 0 gives an empty array.
        /// </summary>
        private static byte[] ExtractPayload(byte[] data)
        {
            byte dataSize = data[1];
            byte[] payload = new byte[dataSize];
            Array.Copy(data, 6, payload, 0, dataSize);
            return payload;
        }

        /// <summary>
        /// Picks the result type from the header fields. Set commands only echo eventData.Status as
        /// their Result. The raw data array is passed as well because the IoT branches read
        /// DataSize from data[1].
        /// </summary>
        private static IHIDEventData ProcessCommand(HIDEvent eventData, byte[] data)
        {
            // A fresh object is created on every call, so nothing from an earlier chunk carries
            // into this one and each returned chunk stands alone.
            GetDockIoTConfigureEvevt parsed_iot_data = new GetDockIoTConfigureEvevt();
            switch (eventData.CommandClass)
            {
                case 0x00:
                    switch (eventData.CommandId)
                    {
                        case 0x81:
                            // The three bytes are joined in decimal with no separators, e.g. 1, 2,
                            // 10 give "1210". The payload needs at least three bytes.
                            return new GetFirmwareVersionEvent
                            {
                                Version = eventData.Payload[0].ToString() + eventData.Payload[1].ToString() + eventData.Payload[2].ToString()
                            };

                        case 0x82:
                            // Same joining as the firmware version, using two bytes.
                            return new GetHardwareVersionEvent
                            {
                                Version = eventData.Payload[0].ToString() + eventData.Payload[1].ToString()
                            };

                        case 0x83:
                            var serialNumberBuilder = new StringBuilder();
                            // Reads exactly 20 bytes and maps each one to the char with that code.
                            // Zero bytes stay in the string as '\0' characters and do not end it.
                            for (int i = 0; i < 20; i++)
                            {
                                serialNumberBuilder.Append(Convert.ToChar(eventData.Payload[i]));
                            }
                            return new GetSerialNumberEvent { SN = serialNumberBuilder.ToString() };

                        case 0x03:
                            return new SetSerialNumberEvent { Result = eventData.Status };

                        case 0x84:
                            return new GetDeviceModeEvent { mode = (DeviceMode)eventData.Payload[0] };

                        case 0x86:
                            return new GetDeviceEditionEvent
                            {
                                EditionValue = eventData.Payload[0],
                                Layout = eventData.Payload[1],
                                vendorID = (VendorID)eventData.Payload[2]
                            };

                        case 0x88:
                            return ParseDeviceNameCommand(eventData.Payload);

                        case 0x09:
                            return new SetDeviceResetEvent { Result = eventData.Status };

                        case 0x94:
                            return ParseUUIDCommand(eventData.Payload);

                        case 0x14:
                            return new SetUUIDEvent { Result = eventData.Status };

                        default:
                            break;
                    }
                    break;

                case 0x0A:
                    switch (eventData.CommandId)
                    {
                        // Each field is the raw byte value, with no calendar check and no year
                        // offset applied.
                        case 0xC1:
                            // Parse Production Timestamp
                            return new GetProductionTimestampEvent
                            {
                                Year = eventData.Payload[0],
                                Month = eventData.Payload[1],
                                Day = eventData.Payload[2],
                                Hour = eventData.Payload[3],
                                Min = eventData.Payload[4]
                            };

                        case 0x41:
                            return new SetProductionTimestampEvent { Result = eventData.Status };

                        default:
                            break;
                    }
                    break;

                case 0x0E: // Additional command class
                    switch (eventData.CommandId)
                    {
                        case 0x03:
                            return new SetDockPortCtrlEvevnt { Result = eventData.Status };

                        case 0x06:
                            return new SetDockIoTConfigureEvevnt { Result = eventData.Status };

                        case 0x86:
                            {
                                // Payload byte 0 names the IoT setting this reply covers. The
                                // remaining layout depends on it.
                                DockIoTCfg _iotca;
                                int _payload_ca_header_size, _payload_All_size, _Last_size, _offset;
                                // Provision State Get
                                switch ((DockIoTCfg)eventData.Payload[0])
                                {
                                    case DockIoTCfg.ProvisionStateGet:
                                        // The payload needs at least five bytes: the setting, then
                                        // four status bytes. Result is then taken from the
                                        // response header.
                                        parsed_iot_data = ParseProvisionStateGet(eventData.Payload);
                                        parsed_iot_data.Result = eventData.Status;
                                        return parsed_iot_data;



                                    case DockIoTCfg.WIFISSID:
                                    case DockIoTCfg.WIFIPassword:
                                    case DockIoTCfg.WIFIRootCA:
                                    case DockIoTCfg.WIFIClientCA:
                                    case DockIoTCfg.WIFIClientKey:
                                    case DockIoTCfg.WIFIClientKeyPassword:
                                    case DockIoTCfg.ProvisionToken:
                                    case DockIoTCfg.EAPIdentify:
                                    case DockIoTCfg.EAPUserPassword:
                                        _iotca = (DockIoTCfg)eventData.Payload[0];
                                        // The chunk header is byte 0 for the setting, bytes 1–2
                                        // for the total length and bytes 3–4 for the offset of
                                        // this chunk. Both numbers are little-endian.
                                        _payload_ca_header_size = 5;
                                        if (eventData.Payload == null)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }
                                        if (eventData.Payload.Length < _payload_ca_header_size)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }
                                        // Example: bytes 0x2C, 0x01 give 0x012C, a total of 300
                                        // bytes.
                                        _payload_All_size = ((eventData.Payload[2] << 8) | eventData.Payload[1]);
                                        _offset = ((eventData.Payload[4] << 8) | eventData.Payload[3]);
                                        // DataSize minus the five header bytes is this chunk's
                                        // data length. With DataSize 60 the chunk carries 55
                                        // bytes, payload[5..59].
                                        _Last_size = data[1] - _payload_ca_header_size;
                                        if (_offset == 0)
                                        {
                                            parsed_iot_data = new GetDockIoTConfigureEvevt();
                                            parsed_iot_data.Finish = false;
                                        }
                                        parsed_iot_data.dockIoTCfg = _iotca;
                                        // This is where the next chunk starts: offset 0 plus 55
                                        // gives 55.
                                        parsed_iot_data.DataOffset = _offset + _Last_size;
                                        parsed_iot_data.Result = eventData.Status;
                                        parsed_iot_data.Payload_Data = Get_PayloadData(eventData.Payload, _payload_ca_header_size, _Last_size);
                                        if (parsed_iot_data.Payload_Data == null)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }

                                        // Example: with a total of 100, a chunk at offset 0 of 55
                                        // bytes leaves Finish false. The next chunk at offset 55
                                        // of 45 bytes reaches 100, so Finish becomes true.
                                        if (_offset + _Last_size >= _payload_All_size)
                                        {
                                            parsed_iot_data.Finish = true;
                                        }
                                        else
                                        {
                                            parsed_iot_data.Finish = false;
                                        }

                                        return parsed_iot_data;

                                    // Uses the same chunk layout and finish rule as the Wi-Fi and
                                    // EAP settings above.
                                    case DockIoTCfg.ProvisionPublickey:
                                        _iotca = (DockIoTCfg)eventData.Payload[0];
                                        _payload_ca_header_size = 5;
                                        if (eventData.Payload == null)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }
                                        if (eventData.Payload.Length < _payload_ca_header_size)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }
                                        _payload_All_size = (eventData.Payload[2] << 8 | eventData.Payload[1]);
                                        _offset = (eventData.Payload[4] << 8 | eventData.Payload[3]);
                                        _Last_size = data[1] - _payload_ca_header_size;
                                        if (_offset == 0)
                                        {
                                            parsed_iot_data = new GetDockIoTConfigureEvevt();
                                            parsed_iot_data.Finish = false;
                                        }
                                        parsed_iot_data.dockIoTCfg = _iotca;
                                        parsed_iot_data.DataOffset = _offset + _Last_size;
                                        parsed_iot_data.Result = eventData.Status;
                                        parsed_iot_data.Payload_Data = Get_PayloadData(eventData.Payload, _payload_ca_header_size, _Last_size);
                                        if (parsed_iot_data.Payload_Data == null)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }
                                        if (_offset + _Last_size >= _payload_All_size)
                                        {
                                            parsed_iot_data.Finish = true;
                                        }
                                        else
                                        {
                                            parsed_iot_data.Finish = false;
                                        }

                                        return parsed_iot_data;
                                    case DockIoTCfg.ConnectionType:
                                        _iotca = (DockIoTCfg)eventData.Payload[0];
                                        // These replies have only the one-byte setting header, so
                                        // the remaining DataSize - 1 bytes are the whole value. It
                                        // comes back in one piece, with no offset or Finish.
                                        _payload_ca_header_size = 1;
                                        // Length checks apply only to successful replies. A failed
                                        // reply still has its payload copied, and its status is
                                        // passed on.
                                        if (eventData.Status == HIDStatus.CommandSuccessful)
                                        {
                                            if (eventData.Payload == null)
                                            {
                                                parsed_iot_data.Result = HIDStatus.CommandFailure;
                                                return parsed_iot_data;
                                            }

                                            if (eventData.Payload.Length < 5)
                                            {
                                                parsed_iot_data.Result = HIDStatus.CommandFailure;
                                                return parsed_iot_data;
                                            }
                                        }
                                        _Last_size = data[1] - _payload_ca_header_size;
                                        parsed_iot_data = new GetDockIoTConfigureEvevt();
                                        parsed_iot_data.dockIoTCfg = _iotca;
                                        parsed_iot_data.Result = eventData.Status;
                                        parsed_iot_data.Payload_Data = Get_PayloadData(eventData.Payload, _payload_ca_header_size, _Last_size);
                                        if (parsed_iot_data.Payload_Data == null)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }

                                        return parsed_iot_data;

                                    // Uses the same single-piece layout as ConnectionType.
                                    case DockIoTCfg.FW_Version:
                                    case DockIoTCfg.IoT_Module_SN:
                                    case DockIoTCfg.Mac_Addr_RSSI:
                                        _iotca = (DockIoTCfg)eventData.Payload[0];
                                        _payload_ca_header_size = 1;
                                        if (eventData.Status == HIDStatus.CommandSuccessful)
                                        {
                                            if (eventData.Payload == null)
                                            {
                                                parsed_iot_data.Result = HIDStatus.CommandFailure;
                                                return parsed_iot_data;
                                            }

                                            if (eventData.Payload.Length < 5)
                                            {
                                                parsed_iot_data.Result = HIDStatus.CommandFailure;
                                                return parsed_iot_data;
                                            }
                                        }
                                        _Last_size = data[1] - _payload_ca_header_size;
                                        parsed_iot_data = new GetDockIoTConfigureEvevt();
                                        parsed_iot_data.dockIoTCfg = _iotca;
                                        parsed_iot_data.Result = eventData.Status;
                                        parsed_iot_data.Payload_Data = Get_PayloadData(eventData.Payload, _payload_ca_header_size, _Last_size);
                                        if (parsed_iot_data.Payload_Data == null)
                                        {
                                            parsed_iot_data.Result = HIDStatus.CommandFailure;
                                            return parsed_iot_data;
                                        }

                                        return parsed_iot_data;
                                    default:
                                        break;
                                }
                                // Any IoT setting not listed above leaves the switch and ends in
                                // the NoDataForTest result.
                                break;
                            }

                        case 0x82:
                            return ParsePortStatusCommand(eventData.Payload);

                        case 0x88:
                            return ParseMacAddressCommand(eventData.Payload);

                        case 0x81:
                            // Byte 0 chooses between the dock-level attribute (0x00) and a
                            // per-port attribute (0x01). For a port attribute, byte 2 is the port
                            // type and the detail block starts at byte 3.
                            if (eventData.Payload[0] == 0x00)
                            {
                                return ParseDockAttribute(eventData.Payload);
                            }
                            else if (eventData.Payload[0] == 0x01)
                            {
                                // Port types without a case here, and any byte 0 value other than
                                // 0x00 or 0x01, fall through to decoding the whole payload as
                                // UTF-8 text.
                                switch ((PortType)eventData.Payload[2]) // Start parse Port Attribute
                                {
                                    case PortType.USBA:
                                    case PortType.USBC:
                                    case PortType.ThunderboltDown:
                                        // Take caps the block at eight bytes (four for LAN). It
                                        // yields fewer bytes if the payload is shorter, so each
                                        // detail parser sees at most that many.
                                        return ParseUSBPortDetails(eventData.Payload.Skip(3).Take(8).ToArray());
                                    case PortType.ThunderboltUp:
                                        return ParsePDDetails(eventData.Payload.Skip(3).Take(8).ToArray());
                                    case PortType.HDMI:
                                    case PortType.DisplayPort:
                                        return ParseDPHubDetails(eventData.Payload.Skip(3).Take(8).ToArray());
                                    case PortType.LAN_standard:
                                    case PortType.LAN_vPro:
                                    case PortType.LAN_WiFi:
                                        return ParseLANDetails(eventData.Payload.Skip(3).Take(4).ToArray());
                                }
                            }

                            // 默认按原格式处理
                            return ParseDockAttributeCommand(eventData.Payload);

                        case 0x84:
                            // Byte 1 selects which piece of connected-device information the reply
                            // holds. A value not listed breaks out and ends as NoDataForTest.
                            switch ((ConnectedDeviceType)eventData.Payload[1])
                            {
                                case ConnectedDeviceType.PID_VID:
                                    return ParsePID_VID(eventData.Payload);
                                case ConnectedDeviceType.ManufacturerString:
                                    return ParseManufacturerString(eventData.Payload);
                                case ConnectedDeviceType.ProductString:
                                    return ParseProductString(eventData.Payload);
                                case ConnectedDeviceType.EDID:
                                    return ParseEDID(eventData.Payload);
                                case ConnectedDeviceType.PD:
                                    return ParsePD(eventData.Payload);
                            }
                            break;

                        default:
                            break;
                    }
                    break;

                default:
                    break;
            }
            // Reached for any class, id or sub-type that has no matching case above.
            return new NoDataForTest();
        }

        /// <summary>
        /// Copies payload_Size bytes starting at payload_Header_Size. It returns null instead of
        /// throwing when the payload is too short, and every caller turns that into CommandFailure.
        /// </summary>
        private static byte[] Get_PayloadData(byte[] payload_All, int payload_Header_Size, int payload_Size)
        {
            byte[] _payload_Data = new byte[payload_Size];
            if (payload_All.Length < payload_Header_Size + payload_Size)
            {
                return null;
            }

            Array.Copy(payload_All, payload_Header_Size, _payload_Data, 0, payload_Size);
            return _payload_Data;
        }

        /// <summary>
        /// Reads the payload as (port, status) byte pairs, e.g. {0x01,0x01,0x02,0x00} yields "0x01"
        /// Connected and "0x02" Disconnected. Only 0x01 counts as connected. A trailing odd byte is
        /// ignored, and a repeated port keeps its last status.
        /// </summary>
        private static GetPortStatusEvent ParsePortStatusCommand(byte[] payload)
        {
            if (payload == null || payload.Length < 2)
                throw new ArgumentException("Payload must contain at least 2 bytes for port data.", nameof(payload));
            var portStatuses = new Dictionary<string, string>();            
            for (int i = 0; i < payload.Length; i += 2)
            {
                //  Make sure i+1 does not go out of bounds
                if (i + 1 >= payload.Length)
                    break;

                //  Port ID changed to format "0x{payload[i]:X2}"
                string portNumber = $"0x{payload[i]:X2}";

                //  value changed to "Connected" or "Disconnected".
                string portStatus = (payload[i + 1] == 0x01) ? "Connected" : "Disconnected";

                //  Directly write to portStatuses.
                portStatuses[portNumber] = portStatus;
            }

            return new GetPortStatusEvent
            {
                PortStatuses = portStatuses
            };
        }

        /// <summary>
        /// Casts payload bytes 0–4 in turn to setting, provisioning, internet, cloud registration
        /// and connection type, so values with no enum member pass through unchanged. Fewer than
        /// five bytes gives a CommandFailure result with the other fields left at their defaults.
        /// </summary>
        private static GetDockIoTConfigureEvevt ParseProvisionStateGet(byte[] payload)
        {
            // First part, Provision
            if (payload.Length < 5)
            {
                return new GetDockIoTConfigureEvevt { Result = HIDStatus.CommandFailure };
            }

            return new GetDockIoTConfigureEvevt
            {
                dockIoTCfg = (DockIoTCfg)payload[0],
                provisionStatus = (ProvisionStatus)payload[1],
                internetStatus = (InternetStatus)payload[2],
                cloudRegisterState = (CloudRegisterState)payload[3],
                connectionType = (InternetConnectionType)payload[4]
            };
        }

        /// <summary>
        /// Joins payload bytes 2–5 as decimal numbers with no padding or separator, e.g. 4, 211, 0,
        /// 1 give "421101". The payload needs at least six bytes.
        /// </summary>
        private static GetPortConnectedInforEvevt ParsePID_VID(byte[] payload)
        {
            return new GetPortConnectedInforEvevt
            {
                PID_VID = payload[2].ToString() + payload[3].ToString() + payload[4].ToString() + payload[5].ToString()
            };
        }

        /// <summary>
        /// The length field is in bytes 2–3, little-endian. Characters are read from index 4 up to
        /// and including min(length, last index). Example: length 10 in a 64-byte payload reads
        /// indexes 4–10, which is seven characters.
        /// </summary>
        private static GetPortConnectedInforEvevt ParseManufacturerString(byte[] payload)
        {
            if (payload == null || payload.Length < 4)
                throw new ArgumentException("Payload must contain at least 4 bytes for string data.", nameof(payload));
            int payloadLength = (payload[3] << 8) | payload[2];
            int lastIndex = Math.Min(payloadLength, payload.Length - 1);
            var responseBuilder = new StringBuilder();
            for (int i = 0 + 4; i <= lastIndex; i++)
            {
                responseBuilder.Append(Convert.ToChar(payload[i]));
            }

            return new GetPortConnectedInforEvevt
            {
                ManufacturerString = responseBuilder.ToString()
            };
        }

        /// <summary>
        /// Uses the same layout and bounds as ParseManufacturerString.
        /// </summary>
        private static GetPortConnectedInforEvevt ParseProductString(byte[] payload)
        {
            if (payload == null || payload.Length < 4)
                throw new ArgumentException("Payload must contain at least 4 bytes for string data.", nameof(payload));
            int payloadLength = (payload[3] << 8) | payload[2];
            int lastIndex = Math.Min(payloadLength, payload.Length - 1);
            var responseBuilder = new StringBuilder();
            for (int i = 0 + 4; i <= lastIndex; i++)
            {
                responseBuilder.Append(Convert.ToChar(payload[i]));
            }

            return new GetPortConnectedInforEvevt
            {
                ProductString = responseBuilder.ToString()
            };
        }

        /// <summary>
        /// Uses the same layout and bounds as the string parsers. Each EDID byte becomes one char,
        /// so the result holds the raw block rather than readable text.
        /// </summary>
        private static GetPortConnectedInforEvevt ParseEDID(byte[] payload)
        {
            if (payload == null || payload.Length < 4)
                throw new ArgumentException("Payload must contain at least 4 bytes for EDID data.", nameof(payload));
            int payloadLength = (payload[3] << 8) | payload[2];
            int lastIndex = Math.Min(payloadLength, payload.Length - 1);
            var responseBuilder = new StringBuilder();
            for (int i = 0 + 4; i <= lastIndex; i++)
            {
                responseBuilder.Append(Convert.ToChar(payload[i]));
            }

            return new GetPortConnectedInforEvevt
            {
                EDID = responseBuilder.ToString()
            };
        }

        /// <summary>
        /// Returns an event with every property null.
        /// </summary>
        private static GetPortConnectedInforEvevt ParsePD(byte[] payload)
        {
            return new GetPortConnectedInforEvevt();
        }

        /// <summary>
        /// Reads exactly the first 24 bytes as chars. A shorter payload throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static GetUUIDEvent ParseUUIDCommand(byte[] payload)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < 24; i++)
            {
                sb.Append(Convert.ToChar(payload[i]));
            }
            return new GetUUIDEvent { UUID = sb.ToString() };
        }

        /// <summary>
        /// The length is in bytes 0–1, little-endian, and the name starts at index 2. For example,
        /// length 5 reads indexes 2–6, and a shorter payload cuts the name off at its end.
        /// </summary>
        private static GetDeviceNameEvent ParseDeviceNameCommand(byte[] payload)
        {
            if (payload == null || payload.Length < 2)
                throw new ArgumentException("Payload must contain at least 2 bytes for device name data.", nameof(payload));
            int payloadLength = (payload[1] << 8) | payload[0];
            int endIndex = Math.Min(payloadLength + 2, payload.Length);
            var responseBuilder = new StringBuilder();
            for (int i = 2; i < endIndex; i++)
            {
                responseBuilder.Append(Convert.ToChar(payload[i]));
            }

            return new GetDeviceNameEvent { DeviceName = responseBuilder.ToString() };
        }

        /// <summary>
        /// Needs at least eight bytes: type at 0, six address bytes at 1–6 and RSSI at 7. Address
        /// bytes print as uppercase hex joined by colons, e.g. "00:1A:2B:3C:4D:5E".
        /// </summary>
        private static GetMacAddrEvent ParseMacAddressCommand(byte[] payload)
        {
            int payloadLength = 6;
            MACType type = (MACType)payload[0];
            var responseBuilder = new StringBuilder();
            for (int i = 1; i <= payloadLength; i++)
            {
                responseBuilder.Append(payload[i].ToString("X2"));
                if (i < payloadLength)
                {
                    responseBuilder.Append(":");
                }
            }
            return new GetMacAddrEvent
            {
                type = type,
                MACAddr = responseBuilder.ToString(),
                RSSI = payload[7]
            };
        }
        
        /// <summary>
        /// Decodes every payload byte as UTF-8, including the leading selector bytes and any zero
        /// padding.
        /// </summary>
        private static GetDockAttributeEvent ParseDockAttributeCommand(byte[] payload)
        {
            return new GetDockAttributeEvent{ Attribute = Encoding.UTF8.GetString(payload) };
        }

        /// <summary>
        /// Byte 0 is the attribute type, byte 1 the feature support value, bytes 3–4 a
        /// little-endian length, and the model string starts at byte 5. The end is clamped to the
        /// payload, so length 8 in a 64-byte payload reads indexes 5–12.
        /// </summary>
        public static GetDockAttributeEvent ParseDockAttribute(byte[] payload)
        {
            if (payload == null || payload.Length < 5)
                throw new ArgumentException("Payload must contain at least 5 bytes for dock attribute data.", nameof(payload));
            int payloadLength = (payload[4] << 8) | payload[3];
            int endIndex = Math.Min(payloadLength + 5, payload.Length);
            var responseBuilder = new StringBuilder();
            for (int i = 0 + 5; i < endIndex; i++)
            {
                responseBuilder.Append(Convert.ToChar(payload[i]));
            }

            return new GetDockAttributeEvent
            {
                AttributeType = payload[0],
                featureSupport = (FeatureSupport)payload[1],
                ModelString = responseBuilder.ToString()
            };
        }

        /// <summary>
        /// Builds one descriptive line from a port attribute: the port number from byte 1, a type
        /// label from byte 2 and every later byte as hyphenated hex. Type values outside 1–10 print
        /// as "Reserved".
        /// </summary>
        public static string ParsePortAttribute(byte[] payload)
        {
            if (payload.Length < 4)
                throw new ArgumentException("Invalid Port Attribute payload.");

            int portNumber = payload[1];
            int portType = payload[2];
            var portDetails = payload.Skip(3).ToArray();


            string portTypeString = portType switch
            {
                1 => "USB A",
                2 => "USB C",
                3 => "Thunderbolt Up",
                4 => "Thunderbolt Down",
                5 => "HDMI",
                6 => "DisplayPort",
                7 => "Audio Jack",
                8 => "LAN (Standard)",
                9 => "LAN (vPro)",
                10 => "LAN (Wi-Fi)",
                _ => "Reserved",
            };

            // Add detailed parsing based on port type
            return $"Port Attribute: Port Number={portNumber}, Type={portTypeString}, Details={BitConverter.ToString(portDetails)}";
        }

        /// <summary>
        /// details[0] is the USB version. In details[1], bit 4 sets AlwaysOnFlag, bit 5 sets
        /// USBDFPFlag and the low nibble picks the speed. Example: 0x23 gives DFP true, always-on
        /// false and "10Gbps". Needs at least two bytes.
        /// </summary>
        public static GetDockAttributeEvent ParseUSBPortDetails(byte[] details)
        {
            bool alwaysOnFlag = (details[1] & 0b00010000) != 0;
            bool usbDFPFlag = (details[1] & 0b00100000) != 0;
            int usbSpeed = details[1] & 0x0F;

            string usbSpeedString = usbSpeed switch
            {
                0x00 => "NA",
                0x01 => "480Mbps",
                0x02 => "5Gbps",
                0x03 => "10Gbps",
                0x04 => "20Gbps",
                0x05 => "40Gbps",
                0x06 => "80Gbps",
                _ => "Reserved",
            };

            var usbPortAttribute = new USBPortAttribute
            {
                USBVersion = details[0],
                AlwaysOnFlag = alwaysOnFlag,
                USBDFPFlag = usbDFPFlag,
                USBSpeed = usbSpeedString
            };

            return new GetDockAttributeEvent
            {
                USBPortAttributes = new List<USBPortAttribute> { usbPortAttribute }
            };
        }

        /// <summary>
        /// Needs at least six bytes because the FaultStatus byte at index 5 is read. Bits 0–5 of
        /// that byte become the six flags, and higher bits are ignored.
        /// </summary>
        public static GetDockAttributeEvent ParsePDDetails(byte[] details)
        {
            // 按照Payload的结构，字段顺序总结
            // [0] PD Version (1字节)
            // [1-2] deliveryPowerMax (2字节, 小端)
            // [3-4] powerAdaptorInput (2字节, 小端)
            // [5] FaultStatus (1字节)
            int deliveryPowerMax = BitConverter.ToUInt16(details, 1);   // 跳过第0字节
            // BitConverter follows the machine's byte order, which gives the little-endian reading
            // on little-endian hardware. Example: bytes 0x64, 0x00 give 100.
            int powerAdaptorInput = BitConverter.ToUInt16(details, 3);  // 跳过第0-2字节
            var pdAttribute = new PDAttribute
            {
              
                deliveryPowerMax = deliveryPowerMax,
                powerAdaptorInput = powerAdaptorInput,
                // FaultStatus bits
                TSD = ((details[5] & (1 << 5)) != 0),
                UVP = ((details[5] & (1 << 4)) != 0),
                RCP = ((details[5] & (1 << 3)) != 0),
                SCP = ((details[5] & (1 << 2)) != 0),
                OCP = ((details[5] & (1 << 1)) != 0),
                OVP = ((details[5] & (1 << 0)) != 0),
                DPVersion = details[0]
            };

            return new GetDockAttributeEvent
            {
                PDAttributes = new List<PDAttribute> { pdAttribute }
            };
        }

        /// <summary>
        /// details[1] is the low byte and details[2] the high byte of the frequency, e.g. 0x10,
        /// 0x27 give 0x2710 = 10000. The version byte is kept as is.
        /// </summary>
        public static GetDockAttributeEvent ParseDPHubDetails(byte[] details)
        {
            int pdhubVersion = details[0]; // PD Hub Version (Bit 7-1 and Bit 0)
            int pDP_Max_Frequency_Low = details[1]; // Lower byte of PDP Max Frequency
            int pDP_Max_Frequency_High = details[2]; // Upper byte of PDP Max Frequency

            int maxFrequency = (pDP_Max_Frequency_High << 8) | pDP_Max_Frequency_Low;

            var dpHubAttribute = new DPHubAttribute
            {
                PDHubVersion = pdhubVersion,
                MaxFrequency = maxFrequency
            };

            return new GetDockAttributeEvent { DPHubAttributes = new List<DPHubAttribute> { dpHubAttribute } };
        }

        /// <summary>
        /// Reads four bytes as a signed 32-bit integer in machine byte order, e.g. E8 03 00 00
        /// gives "1000 Mbps". Fewer than four bytes makes BitConverter throw an ArgumentException.
        /// </summary>
        public static GetDockAttributeEvent ParseLANDetails(byte[] details)
        {
            int linkSpeed = BitConverter.ToInt32(details, 0);
            var LANAttribute = new LANAttribute
            {
                SpeedValue =  $"{linkSpeed} Mbps"
            };
            return new GetDockAttributeEvent { LANAttributes = new List<LANAttribute> { LANAttribute } };
        }
    }
}
