/*
 * Represents one HID command as six header bytes (status, data size, class, ID, flag, reserved)
 * plus a payload, and serializes it into 64-byte-oriented output.
 */
using System;
using System.IO;

namespace HIDCoreLibrary
{
    public struct HIDPacket : IHIDCommand
    {
        private readonly byte Target_Status;
        private readonly byte DataSize;
        private readonly byte CommandClass;
        private readonly byte CommandId;
        private readonly byte Flag_Profile;
        private readonly byte Reserved;
        private readonly byte[] Payload;

        /// <summary>
        /// Stores the arguments as given. dataSize is not checked against payload.Length, and the
        /// array is kept by reference, so later changes to it appear in ToByteArray.
        /// </summary>
        public HIDPacket(byte status,
                         byte dataSize,
                         byte commandClass,
                         byte commandId,
                         byte flag,
                         byte reserved,
                         byte[] payload)
        {
            Target_Status = status;
            DataSize = dataSize;
            CommandClass = commandClass;
            CommandId = commandId;
            Flag_Profile = flag;
            Reserved = reserved;
            Payload = payload;
        }

        /// <summary>
        /// Writes the 6-byte header followed by the payload in 58-byte chunks,
        /// zero-padding each chunk so that header plus chunk fills 64 bytes.
        /// </summary>
        public byte[] ToByteArray()
        {
            const int PacketSize = 64;
            const int HeaderSize = 6;
            const int MaxPayload = PacketSize - HeaderSize;

            // Example: a 10-byte payload gives 6 header bytes, 10 data bytes and 48 zeros, 64 in
            // all. A 100-byte payload gives 6 + 58 + 42 + 16 = 122 bytes, because the header is
            // written only once. An empty payload gives just the 6 header bytes.
            using (var ms = new MemoryStream())
            using (var writer = new BinaryWriter(ms))
            {
                // Write header
                writer.Write(Target_Status);
                writer.Write(DataSize);
                writer.Write(CommandClass);
                writer.Write(CommandId);
                writer.Write(Flag_Profile);
                writer.Write(Reserved);

                // Chunk the payload
                int offset = 0;
                // Payloads built through HIDCommandHelper are never null, since it substitutes an
                // empty array.
                while (offset < Payload.Length)
                {
                    int chunkLen = Math.Min(MaxPayload, Payload.Length - offset);
                    writer.Write(Payload, offset, chunkLen);
                    offset += chunkLen;

                    // If there’s padding needed, write zeros
                    int padding = PacketSize - (HeaderSize + chunkLen);
                    if (padding > 0)
                    {
                        writer.Write(new byte[padding]);
                    }
                }

                return ms.ToArray();
            }
        }
    }
}
