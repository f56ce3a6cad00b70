/*
 * Makes one round trip through each SDK area in turn: a RalroDex integer node, a serial write and
 * read-back, a CoaXPress register, then a four-buffer sequence, printing each result.
 */
using System;
using System.Runtime.InteropServices;

namespace Example
{
    /// <summary>
    /// Uses each part once against the stand-in and prints what came back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            RalroDex.Device device = new RalroDex.Device();
            device.Open(0);
            RalroDex.IntegerNode width = (RalroDex.IntegerNode)device.GetNode("Width");
            Console.WriteLine("RalroDex: Width is {0}", width.Value);
            width.Value = 320;
            Console.WriteLine("RalroDex: Width set to 320 reads {0}", width.Value);
            device.Close();

            CLComm.CLAllSerial serial = new CLComm.CLAllSerial();
            serial.SerialInit(0);
            serial.SerialWrite("ABC", 1000);
            Console.WriteLine("CLComm: wrote ABC, read back {0}", serial.SerialRead(3, 1000));
            serial.SerialClose();

            CXPReg.Device cxp = new CXPReg.Device();
            cxp.Open(1);
            cxp.CXPWriteReg(0x100, 0x12345678);
            Console.WriteLine("CXPReg: register 0x100 reads 0x{0:X8}", cxp.CXPReadReg(0x100));
            cxp.Close();

            using (ManagedSequence sequence = new ManagedSequence(0))
            {
                sequence.Setup(4, 0);
                // The first wait starts capture. With a frame every 10 ms the fourth comes after
                // about 40 ms, inside the 1000 ms, and 0 is printed.
                Console.WriteLine("Acquisition: sequence of 4 done with {0}", sequence.WaitForSequenceDone(1000));
                ManBufferInfo info = new ManBufferInfo();
                sequence.GetBufferInfo(3, info);
                // Buffer 3 holds frame 3, and row 0 starts at value 3, so this prints frame 3 and
                // pixel 3.
                Console.WriteLine("Acquisition: buffer 3 holds frame {0}, pixel (0, 0) is {1}",
                    info.m_FrameCount, Marshal.ReadByte(info.m_BufData));
                // Frees the buffers native made; a later CleanupAcquisition finds nothing set up
                // and returns 0.
                sequence.Cleanup();
            }
        }
    }
}
