/*
 * Exercises the CLAllSerial serial wrapper through NUnit: SetUp gives each test a fresh instance
 * and TearDown closes it afterwards. The tests check opening by board number and by switch and
 * connector, reading settings back, reads that return only what is waiting, the timeout flag,
 * cancelling a blocking read from another thread, and the error raised by a board with no serial
 * port.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NUnit.Framework;

namespace CLComm
{
    [TestFixture]
    public class CLCommTests
    {
        /// <summary>
        /// TearDown calls SerialClose even after a test has closed the port or failed to open it,
        /// as in BFSerialInitByBoard and InitErrors, so these tests expect a second close to pass
        /// without error.
        /// </summary>
        CLAllSerial CL;

        [SetUp]
        protected void SetUp()
        {
            CL = new CLAllSerial();
        }

        [TearDown]
        protected void TearDown()
        {
            CL.SerialClose();
        }

        [Test]
        public void BFSerialInitByBoard()
        {
            CL.BFSerialInit(0);
            Assert.IsTrue(CL.Initialized);
            Assert.IsTrue(CL.PortIsBF);
            Assert.AreEqual(0, CL.BoardNumber);
            Assert.AreEqual(0, CL.PortIndex);
            CL.SerialClose();
            Assert.IsFalse(CL.Initialized);
        }

        [Test]
        public void BFSerialInitBySwitchAndConnector()
        {
            // Both start at 9 so the assertions prove that GetBoardSWConnector overwrote them with
            // 0 rather than leaving them as they were.
            uint Switch = 9;
            uint Connector = 9;
            CL.BFSWConnectorSerialInit(0, 0);
            CL.GetBoardSWConnector(ref Switch, ref Connector);
            Assert.AreEqual(0, Switch);
            Assert.AreEqual(0, Connector);
            Assert.AreEqual(0, CL.BoardSwitch);
            Assert.AreEqual(0, CL.BoardConnector);
            Assert.AreEqual(0, CL.BoardNumber);
        }

        [Test]
        public void BFSettingsReadBack()
        {
            CL.BFSerialInit(0);
            CL.BFSerialSettings(CLAllSerial.BaudRates.CL_BAUDRATE_57600, CLAllSerial.DataBits.DataBits_8,
                CLAllSerial.Parity.ParityNone, CLAllSerial.StopBits.StopBits_1);
            Assert.AreEqual(CLAllSerial.BaudRates.CL_BAUDRATE_57600, CL.BFGetBaudRate());
            // The rate set later through SetBaudRate replaces the one from BFSerialSettings, so
            // both calls change the same rate that BFGetBaudRate reports.
            CL.SetBaudRate(CLAllSerial.BaudRates.CL_BAUDRATE_19200);
            Assert.AreEqual(CLAllSerial.BaudRates.CL_BAUDRATE_19200, CL.BFGetBaudRate());
        }

        [Test]
        public void BFSerialReadGivesWhatIsWaiting()
        {
            CL.BFSerialInit(0);
            CL.SerialWrite("ABC", 1000);
            // After "ABC" is written, a read of 2 takes "AB". A read of 10 then returns only the
            // one waiting "C" and does not wait for all 10 bytes.
            Assert.AreEqual("AB", CL.BFSerialRead(2));
            Assert.AreEqual("C", CL.BFSerialRead(10));
        }

        [Test]
        public void SerialReadExSetsTimeoutFlag()
        {
            bool TimeoutExceeded;
            CL.SerialInit(0);
            CL.SerialWrite("AB", 1000);
            // Three bytes are asked for with a 50 ms timeout but only two are waiting, so the two
            // come back and the flag is set. An exact request for two returns with the flag
            // cleared.
            Assert.AreEqual("AB", CL.SerialReadEx(3, 50, out TimeoutExceeded));
            Assert.IsTrue(TimeoutExceeded);
            CL.SerialWrite("CD", 1000);
            Assert.AreEqual("CD", CL.SerialReadEx(2, 50, out TimeoutExceeded));
            Assert.IsFalse(TimeoutExceeded);
        }

        [Test]
        public void BFSerialReadCancelledFromAnotherThread()
        {
            byte[] Buffer = new byte[8];
            uint BufferSize = 8;
            CL.BFSerialInit(0);
            // The background task cancels after 50 ms while the read waits on an empty buffer. The
            // cancel arrives as the BFCL_WARN_SIG_CANCEL return code, not as an exception.
            Task.Run(() => { Thread.Sleep(50); CL.BFSerialCancelRead(); });
            Assert.AreEqual(CLAllSerial.BFCLErrorCodes.BFCL_WARN_SIG_CANCEL, CL.BFSerialRead(Buffer, ref BufferSize));
        }

        [Test]
        public void InitErrors()
        {
            // A failed init throws ApplicationException with this message and leaves Initialized
            // false. Reading PortIndex while not initialized throws as well.
            Exception Exception = Assert.Throws<ApplicationException>(() => CL.BFSerialInit(1));
            Assert.AreEqual("The board has no serial port.", Exception.Message);
            Assert.IsFalse(CL.Initialized);
            Assert.Throws<ApplicationException>(() => { uint Index = CL.PortIndex; });
        }
    }
}
