/*
 * Growable byte store with separate write and read cursors over a List<byte>. Writes overwrite
 * bytes at wpos and append past the end, padding with zeros if wpos was moved beyond it. Reads
 * copy bytes from rpos and advance it. Byte order is whatever BitConverter uses on the running
 * machine.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    // 字节缓冲: 在 wpos 处写入, 从 rpos 处读取 (小端)
    public class ByteBuffer
    {
        public List<byte> storage = new List<byte>();
        public int rpos;
        public int wpos;

        public List<byte> buffer { get { return storage; } }

        public int size { get { return storage.Count; } }

        public byte[] ToBuffer()
        {
            return storage.ToArray();
        }

        public void WriteBuffer(byte[] src)
        {
            WriteBuffer(src, src.Length);
        }

        public void WriteBuffer(byte[] src, int count)
        {
            // Example: with 2 stored bytes and wpos 4, two zeros are added and the write starts at
            // index 4.
            while (storage.Count < wpos)
                storage.Add(0);
            for (int i = 0; i < count; i++, wpos++)
            {
                // Inside the existing data bytes are replaced; past it they are appended, so size
                // grows only as needed.
                if (wpos < storage.Count)
                    storage[wpos] = src[i];
                else
                    storage.Add(src[i]);
            }
        }

        public void WriteInt16(short v) { WriteBuffer(BitConverter.GetBytes(v)); }
        public void WriteInt32(int v) { WriteBuffer(BitConverter.GetBytes(v)); }
        public void WriteUInt32(uint v) { WriteBuffer(BitConverter.GetBytes(v)); }

        private byte[] Read(int count)
        {
            // GetRange throws if fewer than count bytes remain after rpos, and rpos then stays
            // unchanged.
            byte[] bytes = storage.GetRange(rpos, count).ToArray();
            rpos += count;
            return bytes;
        }

        public int ReadInt32() { return BitConverter.ToInt32(Read(4), 0); }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(Read(2), 0); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(Read(4), 0); }
    }
}
