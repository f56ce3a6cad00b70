/*
 * Tests the CXPReg Device, which reads and writes 32-bit registers and byte blocks on a board's
 * CXP links. Boards are opened by number or by switch and connector. Calls without a link number
 * act on link 0. The tests also cover the refusals for bad boards, links and ranges, and check
 * that disposing a ManagedCXPRegDevice twice does not throw.
 */
using System;
using NUnit.Framework;

namespace CXPReg
{
    [TestFixture]
    public class CXPRegTests
    {
        Device CXP;

        [SetUp]
        protected void SetUp()
        {
            CXP = new Device();
        }

        [Test]
        public void OpenCloseAndIdentity()
        {
            CXP.Open(1);
            Assert.IsTrue(CXP.IsOpen);
            Assert.IsTrue(CXP.GetIsCxp());
            Assert.AreEqual(1, CXP.GetBoardSwitch());
            // Board 1 reports switch 1 and connector 0. After Close, OpenSWConnector(1, 0) maps
            // back to board number 1.
            Assert.AreEqual(0, CXP.BoardConnector);
            CXP.Close();
            Assert.IsFalse(CXP.IsBoardOpen());
            CXP.OpenSWConnector(1, 0);
            Assert.AreEqual(1, CXP.BoardNumber);
        }

        [Test]
        public void RegistersPerLink()
        {
            CXP.Open(1);
            CXP.CXPWriteReg(0x100, 0x12345678);
            Assert.AreEqual(0x12345678, CXP.CXPReadReg(0x100));
            // A value written through the overload without a link is read back on link 0. Link 2
            // still reads 0 at the same address, so each link keeps its own registers.
            Assert.AreEqual(0x12345678, CXP.CXPReadReg(0, 0x100));
            Assert.AreEqual(0, CXP.CXPReadReg(2, 0x100));
            CXP.CXPWriteReg(3, 0x104, 7);
            Assert.AreEqual(7, CXP.CXPReadReg(3, 0x104));
        }

        [Test]
        public void DataBlocksShareTheRegisterBytes()
        {
            CXP.Open(1);
            CXP.CXPWriteReg(0x200, 0x12345678);
            // Register value 0x12345678 comes back as bytes 12 34 56 78, most significant byte
            // first. Bytes AB CD 00 01 written at 0x210 read back as 0xABCD0001, and a two-byte
            // read at the unaligned 0x211 gives CD 00.
            Assert.AreEqual(new byte[] { 0x12, 0x34, 0x56, 0x78 }, CXP.CXPReadData(0x200, 4));
            CXP.CXPWriteData(1, 0x210, new byte[] { 0xAB, 0xCD, 0, 1 });
            Assert.AreEqual(0xABCD0001, CXP.CXPReadReg(1, 0x210));
            Assert.AreEqual(new byte[] { 0xCD, 0 }, CXP.CXPReadData(1, 0x211, 2));
        }

        [Test]
        public void RefusedAccess()
        {
            // Each of these is refused: opening board 5, reading with no board open, writing to
            // board 0 (which opens but is not CXP), link 4 (link 3 was accepted above), and four
            // bytes from 0xFFFE, which would reach 0x10001.
            Assert.Throws<ApplicationException>(() => CXP.Open(5));
            Assert.Throws<ApplicationException>(() => CXP.CXPReadReg(0x100));
            CXP.Open(0);
            Assert.IsFalse(CXP.IsCxp);
            Assert.Throws<ApplicationException>(() => CXP.CXPWriteReg(0x100, 1));
            CXP.Open(1);
            Assert.Throws<ApplicationException>(() => CXP.CXPReadReg(4, 0x100));
            Assert.Throws<ApplicationException>(() => CXP.CXPReadData(0xFFFE, 4));
        }

        [Test]
        public void SecondDisposeReleasesNothing()
        {
            ManagedCXPRegDevice Managed = new ManagedCXPRegDevice();
            Managed.open(1);
            Managed.Dispose();
            // The first Dispose releases the opened board. The second must return without
            // throwing.
            Assert.DoesNotThrow(() => Managed.Dispose());
        }
    }
}
