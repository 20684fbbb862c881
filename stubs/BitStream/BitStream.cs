// Stand-in for BKSystem.IO.BitStream, the outside bit stream library the decoder reads frames with.
// Only the members the dashboard calls are here.
//
// Bit order: most significant bit first. Bit 0 of the stream is bit 7 of byte 0, and a field that
// spans bytes takes the rest of one byte and then the top bits of the next, so fields follow each
// other in the order the callers' comments list them (the frame header's two low satellite-id bits
// first, then the six low frame-id bits), whole bytes read back as written, and 16- and 32-bit
// fields are big-endian.
// Position and capacity are counted in bits. Bits beyond the end read as zero.
using System;
using System.Collections.Generic;

namespace BKSystem.IO
{
    public class BitStream
    {
        private readonly List<byte> _bytes;
        private long _length;
        private long _position;

        public BitStream()
        {
            _bytes = new List<byte>();
        }

        public BitStream(long capacity)
        {
            _bytes = new List<byte>((int)((capacity + 7) / 8));
        }

        /// <summary>
        /// The read and write position, in bits.
        /// </summary>
        public long Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public void Write(byte[] buffer)
        {
            foreach (byte b in buffer)
                WriteBits(b, 8);
        }

        public void WriteByte(byte value)
        {
            WriteBits(value, 8);
        }

        /// <summary>
        /// Returns -1 when no whole byte is left to read.
        /// </summary>
        public int ReadByte()
        {
            if (_position + 8 > _length)
                return -1;
            return (int)ReadBits(8);
        }

        /// <summary>
        /// Returns the number of bytes read, fewer than count at the end of the stream.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count && _position + 8 <= _length)
                buffer[offset + read++] = (byte)ReadBits(8);
            return read;
        }

        // Each Read(out ...) takes bitCount bits from the position and places them bitIndex bits
        // up from the least significant bit of the value.
        public void Read(out byte bits, int bitIndex, int bitCount)
        {
            bits = (byte)(ReadBits(bitCount) << bitIndex);
        }

        public void Read(out short bits, int bitIndex, int bitCount)
        {
            bits = (short)(ReadBits(bitCount) << bitIndex);
        }

        public void Read(out int bits, int bitIndex, int bitCount)
        {
            bits = (int)(ReadBits(bitCount) << bitIndex);
        }

        public void Read(out uint bits, int bitIndex, int bitCount)
        {
            bits = (uint)(ReadBits(bitCount) << bitIndex);
        }

        /// <summary>
        /// The 32 bits are taken as an IEEE single.
        /// </summary>
        public void Read(out double bits, int bitIndex, int bitCount)
        {
            bits = BitConverter.ToSingle(BitConverter.GetBytes((uint)(ReadBits(bitCount) << bitIndex)), 0);
        }

        private ulong ReadBits(int count)
        {
            ulong value = 0;
            for (int i = 0; i < count; i++, _position++)
            {
                int bit = 0;
                if (_position < _length)
                    bit = (_bytes[(int)(_position >> 3)] >> (7 - (int)(_position & 7))) & 1;
                value = (value << 1) | (uint)bit;
            }
            return value;
        }

        private void WriteBits(ulong value, int count)
        {
            for (int i = count - 1; i >= 0; i--, _position++)
            {
                int index = (int)(_position >> 3);
                while (_bytes.Count <= index)
                    _bytes.Add(0);
                int mask = 1 << (7 - (int)(_position & 7));
                if (((value >> i) & 1) != 0)
                    _bytes[index] = (byte)(_bytes[index] | mask);
                else
                    _bytes[index] = (byte)(_bytes[index] & ~mask);
            }
            _length = Math.Max(_length, _position);
        }
    }
}
