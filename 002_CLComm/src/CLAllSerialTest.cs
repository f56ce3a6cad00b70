using System;
using System.Runtime.InteropServices;

using NUnit.Framework;


//
// Notes:
//    Simple test for the CLAllSerial C#/CLR wrapper.  The tests are set up to work with a SelsaTro SOL PCI-E serial
// card with a single serial port.  You must change the portNumber below to reflect which port you want to test. 
// Also the TestCase ExpectedExceptionAttribute tests must be adjusted if the port can't be used.

namespace CLComm
{
    [TestFixture]
    public class CLAllSerialTest
    {
        CLAllSerial CL;
        uint portNumber = 0; // Change as needed


        [SetUp]
        protected void SetUp()
        {
            CL = new CLAllSerial();
        }

        [TearDown]
        protected void TearDown()
        {
            // Runs after every test, including those that never opened a port, so SerialClose is
            // expected to be callable on an uninitialized port.
            CL.SerialClose();
        }



        [Test]
        public void InvalidInitIndexTest()
        {
            // Call Init the port with an index that can't be valid.
            Assert.Throws<ApplicationException>(() => CL.SerialInit(100));
        }

        [Test]
        public void VerityExeptionMessageTest()
        {
            Exception Exception = Assert.Catch(() => CL.SerialInit(100));
            Assert.AreEqual ("Not a valid index." , Exception.Message);
        }


        [Test]
        public void PortInUseTest()
        {
            // Init/open the port
            CL.SerialInit(portNumber);

            // Try to open a port with the same index as currently open port, asserting we get an exception.
            // A second init with the same index must fail while the first is still open; the
            // port stays open until TearDown closes it.
            Exception Exception = Assert.Catch(() => CL.SerialInit(portNumber));
            Assert.AreEqual("Port is valid but cannot be opened because it is in use." , Exception.Message);
        }


        [Test]
        public void WriteReadString()
        {
            string StringToWrite  = "This is a test 123ABC";
            string ReadString = "";
            uint BufferSize = (uint)StringToWrite.Length;

            // Init the port
            CL.SerialInit(portNumber);

            // Write the string to the port.
            CL.SerialWrite(StringToWrite, 1000);

            // Read the string back from the port
            ReadString = CL.SerialRead(BufferSize, 1000);

            Assert.AreEqual(StringToWrite,ReadString);

        }



        [Test]
        public void WriteWriteReadStringTest()
        {
            string StringToWrite = "This is a test 123ABC";
            string ReadString = "";
            uint BufferSize = (uint)StringToWrite.Length;

            // Init the port
            CL.SerialInit(portNumber);

            // Flus port data
            CL.FlushPort();
            Assert.AreEqual(0 , CL.GetNumBytesAvail());

            // Write the string to the port.
            CL.SerialWrite(StringToWrite, 1000);
            // This count only matches what was written if the port echoes its output back to its
            // input, as the card's loopback does in this setup.
            Assert.AreEqual(StringToWrite.Length, (long)CL.GetNumBytesAvail());

            // Write 2nd string to the port.
            CL.SerialWrite(StringToWrite, 1000);
            // Two writes without a read in between pile up in the input buffer, so 21 characters
            // twice gives 42.
            Assert.AreEqual((StringToWrite.Length*2), (long)CL.GetNumBytesAvail());

            // Read 2 x the string
            ReadString = CL.SerialRead(BufferSize * 2, 1000);

            Assert.AreEqual(StringToWrite + StringToWrite, ReadString);

        }




        [Test]
        public void ReadStringTimeoutTest()
        {
            string StringToWrite = "This is a test 123ABC";
            string ReadString = "";
            uint BufferSize = (uint)StringToWrite.Length;

            // Init the port
            CL.SerialInit(portNumber);


            // Write the string to the port.
            CL.SerialWrite(StringToWrite, 100);

            // Read one byte more than was written
            // Asking for one byte more than was sent forces the read to wait out the full 1000
            // ms timeout.
            Exception Exception = Assert.Catch(() => ReadString = CL.SerialRead(BufferSize+1, 1000));
            Assert.AreEqual("Operation not completed within specified timeout period." , Exception.Message);
            // The assignment never completes when the read throws, so ReadString keeps its
            // starting empty value.
            Assert.AreEqual("", ReadString);

        }




        [Test]
        public void WriteReadByteArray()
        {


            // Create 2 arrays with one containing values 0-255, and one with all zeros.   
            byte[] DataChunk1 = new byte[256];
            // Sized for two writes of 256 bytes, so both copies can be read in a single call.
            byte[] ReadData   = new byte[256 * 2];
            uint ByteBufferSize = 256;

            for (int Index = 0; Index < (256); Index++)
            {
                DataChunk1[Index] = (byte)Index;
                ReadData[Index] = 0;
            }




            // Init the port
            CL.SerialInit(portNumber);


            // Flus port data
            CL.FlushPort();
            Assert.AreEqual(0, CL.GetNumBytesAvail());

            // Write the array to the port.
            CL.SerialWrite(DataChunk1, ref ByteBufferSize, 1000);
            Assert.AreEqual(256, CL.GetNumBytesAvail());


            // Write the array to the port again.
            CL.SerialWrite(DataChunk1, ref ByteBufferSize, 1000);
            Assert.AreEqual(512, CL.GetNumBytesAvail());


            // BufferSize was overwritten by each write with the written count, so it is reset here
            // to ask for both chunks.
            ByteBufferSize = (256 * 2);
            // Read the array from the port.
            Assert.DoesNotThrow( () => CL.SerialRead(ReadData, ref ByteBufferSize, 1000));



            // Check that the two arrays are the same.
            for (int Index = 0; Index < 256; Index++)
            {
                Assert.AreEqual((int)DataChunk1[Index], (int)ReadData[Index]);

                // The second chunk must land right after the first, at offset 256.
                Assert.AreEqual((int)DataChunk1[Index], (int)ReadData[(256) + Index]);
                
            }

        }







        [Test]
        public void WriteByteStringReadTest()
        {


            // Create 2 arrays with one containing values 0-255, and one with all zeros.   
            byte[] DataChunk1   = new byte[256];
            byte[] ReadData     = new byte[256 * 2];
            uint ByteBufferSize = 256;
            string StringToRead = "ABC";

            // Fill arrays        
            for (int Index = 0; Index < (256); Index++)
            {
                DataChunk1[Index] = (byte)Index;
                ReadData[Index] = 0;
            }




            // Init the port
            CL.SerialInit(portNumber);


            // Flus port data
            CL.FlushPort();
            Assert.AreEqual(0, CL.GetNumBytesAvail());

            // Write the array to the port.
            CL.SerialWrite(DataChunk1, ref ByteBufferSize, 1000);
            Assert.AreEqual(256, CL.GetNumBytesAvail());

            // Write a string to the port.
            CL.SerialWrite("ABC" , 1000);
            // 256 array bytes plus the 3 characters of "ABC" gives 259 bytes waiting.
            Assert.AreEqual(256 + StringToRead.Length, (long)CL.GetNumBytesAvail());


            // Read the array from the port.
            ByteBufferSize = 256;
            // Reading only 256 bytes leaves the 3 string bytes behind for the string read below.
            Assert.DoesNotThrow(() => CL.SerialRead(ReadData, ref ByteBufferSize, 1000));

            // Check that the two arrays are the same.
            for (int Index = 0; Index < 256; Index++)
            {
                Assert.AreEqual((int)DataChunk1[Index], (int)ReadData[Index]);

            }

            Assert.AreEqual(StringToRead, CL.SerialRead((uint)StringToRead.Length, 1000));

        }
  







        [Test]
        public void FlushPortGetNumBytesAvail()
        {
            // Init the port
            CL.SerialInit(portNumber);

            // Flus port data
            CL.FlushPort();
            Assert.IsTrue(CL.GetNumBytesAvail() == 0);

            // Write several bytes to the port to fill up the input buffer
            CL.SerialWrite("ABC123" , 1000);
            Assert.IsTrue(CL.GetNumBytesAvail() == 6);

            // Flush the port and verify.
            CL.FlushPort();
            Assert.IsTrue(CL.GetNumBytesAvail() == 0);

        }



        [Test]
        public void GetNumPortsTest()
        {
            
            Console.WriteLine("The number of ports in the system is {0}" , CLAllSerial.GetNumPorts());
        }



        [Test]
        public void GetPortInfoTest()
        {
            string ManuName = "";
            string PortID = "";
            uint Version = 0;
            uint NumPorts = CLAllSerial.GetNumPorts();
        

            for (uint Port = 0 ; Port < NumPorts; Port ++)
            {
                CLAllSerial.GetPortInfo(Port , ref ManuName , ref PortID , ref Version);
                // The expected name, id form and version fit only the card these tests are set up
                // for.
                Assert.AreEqual("SelsaTro, Inc.", ManuName);
                Assert.AreEqual("Port #" + Port, PortID);
                Assert.AreEqual((uint)CLAllSerial.Versions.CL_DLL_VERSION_1_1, Version);
            }

        }



        [Test]
        public void GetPortInfoInvalidIndexTest()
        {
            string ManuName = "";
            string PortID = "";
            uint Version = 0;


            // An index past the last port is expected to return quietly rather than throw.
            Assert.DoesNotThrow(() => CLAllSerial.GetPortInfo(100 , ref ManuName , ref PortID , ref Version));
        }




        [Test]
        public void GetSupportedBaudRatesTest()
        {
            int SupportedBaudRates = 0;


            CL.SerialInit(portNumber);

            SupportedBaudRates = (int)CL.GetSupportedBaudRates();

            // 0x3F is the six lowest flags, 9600 through 230400, which is what this card reports.
            Assert.AreEqual(0x3F, SupportedBaudRates);

        }



        [Test]
        public void GetBaudRatesInvalidSerialPointer()
        {

            // No init call comes before this, so the port has no valid serial reference.
            Exception Exception = Assert.Catch(() => CL.GetSupportedBaudRates());
            Assert.AreEqual("The serial reference is not valid.", Exception.Message);

        }


        [Test]
        public void SetBaudRate()
        {
            string StringToWrite = "This is a test 123ABC";
            string ReadString = "";
            uint BufferSize = (uint)StringToWrite.Length;
            CLAllSerial.BaudRates[] BaudeRateArray = {CLAllSerial.BaudRates.CL_BAUDRATE_9600, 
                CLAllSerial.BaudRates.CL_BAUDRATE_19200,
                CLAllSerial.BaudRates.CL_BAUDRATE_38400,
                CLAllSerial.BaudRates.CL_BAUDRATE_57600,
                CLAllSerial.BaudRates.CL_BAUDRATE_115200,
                CLAllSerial.BaudRates.CL_BAUDRATE_230400,
                CLAllSerial.BaudRates.CL_BAUDRATE_460800,
                CLAllSerial.BaudRates.CL_BAUDRATE_921600};


            // Init the port
            CL.SerialInit(portNumber);

            // Get the supported baud rates.
            CLAllSerial.BaudRates SupportedBaudRates = CL.GetSupportedBaudRates();

            for (int Index = 0; Index < BaudeRateArray.Length; Index++)
            {
                // Set the baud rate then try to write and read data.  
                if ( (SupportedBaudRates & BaudeRateArray[Index]) != 0)
                {
                    CL.SetBaudRate(BaudeRateArray[Index]);
                    // Write the string to the port.
                    CL.SerialWrite(StringToWrite, 1000);

                    // Read the string back from the port
                    ReadString = CL.SerialRead(BufferSize, 1000);

                    Assert.AreEqual(StringToWrite, ReadString);
                }

            }

            // Puts the port back at 9600 so later tests begin at a known rate.
            CL.SetBaudRate(CLAllSerial.BaudRates.CL_BAUDRATE_9600);

        }



        [Test]
        public void SetBaudInvalidSeralRef()
        {

            Exception Exception = Assert.Catch(() => CL.SetBaudRate(CLAllSerial.BaudRates.CL_BAUDRATE_9600));
            Assert.AreEqual("The serial reference is not valid.", Exception.Message);
        }





        [Test]
        public void SetUnsupportedBaudRate()
        {

            // Init the port
            CL.SerialInit(portNumber);


            // There are 8 supported baud rates from 9600 to 921600 and each is shifted one place to the left.  
            // Try to set it to a baud rate not supported.  (In this case 921600 is supposed to be not supported.)
            // 921600 sits outside the 0x3F set this card reports, so the call should be
            // refused.
            Exception Exception = Assert.Catch(() => CL.SetBaudRate(CLAllSerial.BaudRates.CL_BAUDRATE_921600));
            Assert.AreEqual("Requested baud rate not supported by this interface.", Exception.Message);
        }

        [Test]
        public void SetNoneExistingBaudRate()
        {

            // Init the port
            CL.SerialInit(portNumber);


            // Try to set it to a baud rate flag that doesn't exist.
            // 512 is bit 9, which no member of BaudRates defines.
            Exception Exception = Assert.Catch(() => CL.SetBaudRate((CLAllSerial.BaudRates)512));
            Assert.AreEqual("Requested baud rate not supported by this interface.", Exception.Message);
        }




    }  //End of class.

} // End of namespace.
