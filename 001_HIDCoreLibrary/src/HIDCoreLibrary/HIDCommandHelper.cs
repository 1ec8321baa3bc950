/*
 * Shared helpers that check payload sizes and wrap a payload in an HIDPacket with its six header
 * fields.
 */
using System;

namespace HIDCoreLibrary;
public static class HIDCommandHelper
{
    public static void ValidatePayload(byte[] payload, int expectedLength)
    {
        if (payload == null || payload.Length != expectedLength)
            throw new ArgumentException($"Payload must be a {expectedLength}-byte array.", nameof(payload));
    }

    /// <summary>
    /// DataSize is the payload length cast to a byte, so only the low 8 bits survive and 305
    /// becomes 49. A null payload becomes an empty array with size 0. The flag and reserved header
    /// bytes are zero.
    /// </summary>
    public static HIDPacket CreatePacket(byte status, byte commandClass, byte commandId, byte[] payload)
    {
        return new HIDPacket(
            status: status,
            dataSize: (byte)(payload?.Length ?? 0),
            commandClass: commandClass,
            commandId: commandId,
            flag: 0x00,
            reserved: 0x00,
            payload: payload ?? Array.Empty<byte>()
        );
    }

    /// <summary>
    /// Same as CreatePacket, except that dMCRead fills the reserved header byte.
    /// </summary>
    public static HIDPacket CreatePacket_WithDMCReadFlag(byte status, byte commandClass, byte commandId, byte dMCRead, byte[] payload)
    {
        return new HIDPacket(
            status: status,
            dataSize: (byte)(payload?.Length ?? 0),
            commandClass: commandClass,
            commandId: commandId,
            flag: 0x00,
            reserved: dMCRead,
            payload: payload ?? Array.Empty<byte>()
        );
    }
}
