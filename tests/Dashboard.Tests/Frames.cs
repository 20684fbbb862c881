using System;
using System.Threading;
using Xunit;

// Settings, the log and the decoder are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dashboard.Tests
{
    /// <summary>
    /// Builds 256-byte frames field by field, most significant bit first, as the decoder reads them.
    /// </summary>
    internal class FrameWriter
    {
        public readonly byte[] Frame = new byte[256];
        private int position;

        public FrameWriter Put(ulong value, int bits)
        {
            for (int i = bits - 1; i >= 0; i--, position++)
                if (((value >> i) & 1) != 0)
                    Frame[position / 8] |= (byte)(0x80 >> (position % 8));
            return this;
        }

        public FrameWriter Skip(int bits)
        {
            position += bits;
            return this;
        }

        public FrameWriter At(int bit)
        {
            position = bit;
            return this;
        }

        public FrameWriter Float(float value)
        {
            return Put(BitConverter.ToUInt32(BitConverter.GetBytes(value), 0), 32);
        }

        /// <summary>
        /// The interleaved header of a frame with the given stored frame id (0 to 23).
        /// </summary>
        public static FrameWriter WithHeader(int satelliteId, int frameId)
        {
            int raw = frameId + 1;
            return new FrameWriter().Put((ulong)(satelliteId & 3), 2).Put((ulong)(raw & 63), 6)
                .Put((ulong)(satelliteId >> 2), 6).Put((ulong)(raw >> 6), 2);
        }

        /// <summary>
        /// A frame whose payload (from byte 56) holds the given bytes.
        /// </summary>
        public static byte[] WithPayload(int frameId, byte[] payload, uint sequence = 0)
        {
            FrameWriter w = WithHeader(1, frameId).At(184).Put(sequence, 24);
            Array.Copy(payload, 0, w.Frame, 56, Math.Min(payload.Length, 200));
            return w.Frame;
        }
    }

    internal static class Wait
    {
        public static bool Until(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
