/*
 * Runs the XModem sender and receiver against each other over an in-memory line, with the sender
 * on a worker task and the receiver on the test thread. A MemoryPort pair cross-wires two queues
 * so that one end's writes become the other end's reads; each end also records its block buffers
 * and can corrupt one in flight. The tests cover whole transfers, resent blocks, cancellation, the
 * checksum-mode handshake and the CRC routine.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using XM = XModem.XModem;

namespace ArmadilloWizard.Tests.XModem
{
    /// <summary>
    /// One end of an in-memory line: what one end writes, the other end reads.
    /// </summary>
    internal class MemoryPort : global::XModem.XModem_Port
    {
        /// <summary>
        /// Bytes waiting for this end: the peer's writes add to it and Read takes from it.
        /// </summary>
        private BlockingCollection<byte> _in = new BlockingCollection<byte>();
        private MemoryPort _other;

        /// <summary>Every buffer this end wrote, as written.</summary>
        public List<byte[]> Frames = new List<byte[]>();
        /// <summary>Optional: changes a buffer on its way out (the recorded frame stays as written).</summary>
        public Func<byte[], byte[]> Damage;

        public static MemoryPort[] Pair()
        {
            MemoryPort a = new MemoryPort(), b = new MemoryPort();
            a._other = b;
            b._other = a;
            return new[] { a, b };
        }

        public override void Write(byte[] data, int len)
        {
            // Copies only the first len bytes; Damage may return a different array, and the peer
            // receives that array instead.
            byte[] frame = data.Take(len).ToArray();
            Frames.Add(frame);
            foreach (byte b in (Damage != null ? Damage(frame) : frame)) _other._in.Add(b);
        }

        public override void Write(byte data)
        {
            // Single-byte writes are not added to Frames, so the frame checks below see only
            // buffer writes.
            _other._in.Add(data);
        }

        public override byte Read()
        {
            byte b;
            // Waits up to 5000 ms, so a stalled exchange fails the test instead of hanging it.
            if (!_in.TryTake(out b, 5000)) throw new TimeoutException("nothing to read");
            return b;
        }

        public override byte[] Read(int len)
        {
            byte[] data = new byte[len];
            for (int i = 0; i < len; i++) data[i] = Read();
            return data;
        }

        public override void Flush()
        {
            byte b;
            while (_in.TryTake(out b)) { }
        }

        public override void Open() { _isOpen = true; }
        public override void Close() { _isOpen = false; }
    }

    public class XModemTransferTests
    {
        private static byte[] MakeFile(int size)
        {
            byte[] src = new byte[size];
            // Seeding with the size gives the same bytes for a given size on every run.
            new Random(size).NextBytes(src);
            return src;
        }

        /// <summary>Runs SendFile on a worker and ReceiveFile here; returns the bytes written.</summary>
        private static byte[] Transfer(XM sender, XM receiver, byte[] src, uint total,
                                       out XM.TransferResult sent, out XM.TransferResult received)
        {
            // Both ends block on reads, so the sender needs its own task; its result is read only
            // after ReceiveFile returns.
            Task<XM.TransferResult> send = Task.Run(() => sender.SendFile(src, src.Length));
            using (MemoryStream ms = new MemoryStream())
            {
                received = receiver.ReceiveFile(true, new BinaryWriter(ms), total, 0);
                sent = send.Result;
                return ms.ToArray();
            }
        }

        [Theory]
        [InlineData(2560)]  // two and a half blocks
        [InlineData(2048)]  // an exact multiple: one more block holding only CTRLZ
        public void FileArrivesByteEqual_AlsoOnASecondSendFromTheSameInstance(int size)
        {
            MemoryPort[] line = MemoryPort.Pair();
            XM sender = new XM(line[0]), receiver = new XM(line[1]);
            // The second round reuses both instances with sizes 2561 and 2049, so state left over
            // from the first transfer would show up.
            for (int round = 0; round < 2; round++)
            {
                byte[] src = MakeFile(size + round);
                XM.TransferResult sent, received;
                byte[] got = Transfer(sender, receiver, src, (uint)src.Length, out sent, out received);

                Assert.Equal(XM.TransferResult.Success, sent);
                Assert.Equal(XM.TransferResult.Success, received);
                Assert.Equal(src, got);
            }
        }

        [Fact]
        public void ANakedBlockIsSentAgain()
        {
            MemoryPort[] line = MemoryPort.Pair();
            bool damaged = false;
            line[0].Damage = frame =>
            {
                // Corrupts only the first frame whose block number is 2, flipping data byte 100 so
                // the block's check no longer matches.
                if (damaged || frame[1] != 2) return frame;
                damaged = true;
                byte[] bad = (byte[])frame.Clone();
                bad[100] ^= 0xFF;
                return bad;
            };
            byte[] src = MakeFile(2560);
            XM.TransferResult sent, received;
            byte[] got = Transfer(new XM(line[0]), new XM(line[1]), src, (uint)src.Length, out sent, out received);

            Assert.Equal(XM.TransferResult.Success, received);
            Assert.Equal(src, got);
            // 2560 bytes fill three 1024-byte blocks, numbered 1 to 3; block 2 appears twice
            // because the damaged copy was sent again.
            Assert.Equal(new byte[] { 1, 2, 2, 3 }, line[0].Frames.Select(f => f[1]).ToArray());
            // 1029 = header, block number, its complement, 1024 data bytes and two CRC bytes; the
            // short last block is padded to the same size.
            Assert.All(line[0].Frames, f => Assert.Equal(1029, f.Length));
        }

        /// <summary>A receiver whose second ACK is garbled on the line.</summary>
        private class LosesSecondAck : XM
        {
            private int _acks;
            public LosesSecondAck(global::XModem.XModem_Port port) : base(port) { }
            /// <summary>
            /// Because of the short-circuit, only ACK bytes (0x06) are counted; the second ACK
            /// becomes 0x3F, so the sender never sees block 2 acknowledged.
            /// </summary>
            protected override void _WriteByte(byte b) { base._WriteByte(b == 0x06 && ++_acks == 2 ? (byte)0x3F : b); }
        }

        [Fact]
        public void ABlockResentAfterALostAckIsAckedAndWrittenOnce()
        {
            MemoryPort[] line = MemoryPort.Pair();
            byte[] src = MakeFile(2560);
            XM.TransferResult sent, received;
            byte[] got = Transfer(new XM(line[0]), new LosesSecondAck(line[1]), src, (uint)src.Length, out sent, out received);

            Assert.Equal(XM.TransferResult.Success, sent);
            Assert.Equal(src, got);
            // Block 2 went out twice, yet the output equals the source, so the duplicate was not
            // written again.
            Assert.Equal(new byte[] { 1, 2, 2, 3 }, line[0].Frames.Select(f => f[1]).ToArray());
        }

        [Fact]
        public void CanCanCancelsBothEnds()
        {
            MemoryPort[] line = MemoryPort.Pair();
            XM receiver = new XM(line[1]);
            // Cancels during the first progress report that shows received bytes, which falls
            // mid-transfer.
            receiver.ProgressUpdate += (total, done) => { if (done > 0) receiver.CancelReceiveFile(); };
            XM.TransferResult sent, received;
            Transfer(new XM(line[0]), receiver, MakeFile(2560), 2560, out sent, out received);

            Assert.Equal(XM.TransferResult.Cancelled_Local, received);
            Assert.Equal(XM.TransferResult.Cancelled_Remote, sent);
        }

        [Fact]
        public async Task ChecksumModeReceiverAsksWithNakAndTakesChecksumBlocks()
        {
            MemoryPort[] line = MemoryPort.Pair();
            byte[] src = MakeFile(700);
            using (MemoryStream ms = new MemoryStream())
            {
                Task<XM.TransferResult> receive = Task.Run(() =>
                    new XM(line[1]).ReceiveFile(false, new BinaryWriter(ms), 700, 0));

                MemoryPort dev = line[0];
                Assert.Equal(0x15, dev.Read());            // NAK: checksum mode, not 'C'
                byte[] frame = new byte[3 + 1024 + 1];
                // 0xFE is the complement of block number 1 (255 - 1).
                frame[0] = 0x01; frame[1] = 1; frame[2] = 0xFE; // SOH carries 1024 bytes here
                Array.Copy(src, 0, frame, 3, src.Length);
                // The 700 data bytes are followed by CTRLZ at index 703; the rest of the padding
                // stays zero.
                frame[3 + src.Length] = 0x1A;
                byte sum = 0;
                // Byte addition wraps modulo 256, giving the one-byte checksum over the 1024 data
                // bytes.
                for (int i = 3; i < 3 + 1024; i++) sum += frame[i];
                frame[1027] = sum;
                dev.Write(frame, frame.Length);
                Assert.Equal(0x06, dev.Read());
                dev.Write(0x04);
                Assert.Equal(0x06, dev.Read());

                Assert.Equal(XM.TransferResult.Success, await receive);
                // The receiver wrote only the 700 expected bytes and dropped the padding.
                Assert.Equal(src, ms.ToArray());
            }
        }

        [Fact]
        public void Crc16IsCrc16Xmodem()
        {
            byte[] buf = System.Text.Encoding.ASCII.GetBytes("x123456789");
            // Offset 1 skips the leading 'x'; 0x31C3 is the well-known CRC-16/XMODEM check value
            // for the nine ASCII digits.
            Assert.Equal(0x31C3, global::XModem.CRC16.CRC16_ccitt(buf, 1, 9));
        }
    }
}
