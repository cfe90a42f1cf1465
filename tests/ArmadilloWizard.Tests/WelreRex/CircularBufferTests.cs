/*
 * Tests cover the generic ring buffer. Put returns how many items it accepted, and data stays in
 * FIFO order across the wrap point and through a capacity increase. One writer thread and one
 * reader thread also keep every value in order.
 */
using System;
using System.Threading;
using WelreRex.CircularBuffer;
using Xunit;

namespace ArmadilloWizard.Tests.WelreRex
{
    public class CircularBufferTests
    {
        [Fact]
        public void FifoAcrossTheWrapAndCapacityGrowthKeepsContents()
        {
            CircularBuffer<byte> buf = new CircularBuffer<byte>(4);
            // Put copies from offset 1, storing 1, 2 and 3, and returns the number stored.
            Assert.Equal(3, buf.Put(new byte[] { 9, 1, 2, 3 }, 1, 3));
            // Dropping two items leaves only 3, which frees room for the write that wraps.
            buf.Skip(2);
            Assert.Equal(3, buf.Put(new byte[] { 4, 5, 6 }, 0, 3));   // wraps
            // A full buffer accepts nothing and returns 0 instead of blocking or throwing.
            Assert.Equal(0, buf.Put(new byte[] { 7 }, 0, 1));         // full

            byte[] peek = new byte[2];
            // CopyTo reads from index 1 without removing anything: from 3,4,5,6 it yields 4,5, and
            // Size stays 4.
            buf.CopyTo(1, peek, 0, 2);
            Assert.Equal(new byte[] { 4, 5 }, peek);
            Assert.Equal(4, buf.Size);

            // Doubling the capacity keeps the wrapped contents 3,4,5,6 in order in front of the
            // new items.
            buf.Capacity *= 2;
            Assert.Equal(4, buf.Put(new byte[] { 7, 8, 9, 10 }, 0, 4));
            Assert.Equal(new byte[] { 3, 4, 5, 6, 7, 8, 9, 10 }, buf.Get(8));

            buf.Put(new byte[] { 1 }, 0, 1);
            // Skipping 5 with only one item held empties the buffer without throwing.
            buf.Skip(5);
            Assert.Equal(0, buf.Size);
            Assert.Throws<ArgumentOutOfRangeException>(() => buf.Get(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => buf.Capacity = -1);
        }

        [Fact]
        public void ConcurrentPutAndSkipKeepTheOrder()
        {
            const int total = 200000;
            CircularBuffer<int> buf = new CircularBuffer<int>(64);
            Thread writer = new Thread(() =>
            {
                // The writer retries each value until Put takes it, spinning while the buffer is
                // full.
                for (int i = 0; i < total; )
                    i += buf.Put(new int[] { i }, 0, 1);
            });
            writer.Start();

            int expected = 0;
            int[] one = new int[1];
            while (expected < total)
            {
                // The reader spins while the buffer is empty. It peeks and then skips, so each
                // value is checked before it is removed.
                if (buf.Size == 0)
                    continue;
                buf.CopyTo(0, one, 0, 1);
                Assert.Equal(expected++, one[0]);
                buf.Skip(1);
            }
            writer.Join();
        }
    }
}
