/*
 * Exposes a serial-port wrapper to callers. Static members query ports and versions. Each instance
 * owns one ManagedCLCommCLAllSerial in m_port and forwards init, read, write, flush and baud-rate
 * calls to it. An instance must be set up with SerialInit, BFSerialInit or BFSWConnectorSerialInit
 * before the index, board and switch/connector getters, which throw ApplicationException
 * otherwise. Byte-array overloads copy between byte and sbyte arrays with Buffer.BlockCopy and
 * turn timeout or cancel exceptions into the enum codes declared here, while the Ex reads report
 * timeouts through a flag instead.
 */
using System;
using System.Diagnostics;

namespace CLComm
{
    public class CLAllSerial
    {

        #region Public Enums
        // This enum must follow the exact ordering in the corresponding file from the native DLL.
        public enum Versions
        {
            /// <summary>
            /// Numbering starts at 1, so a Version value of 0 matches no member.
            /// </summary>
            CL_DLL_VERSION_NO_VERSION = 1,
            CL_DLL_VERSION_1_0 = 2,
            CL_DLL_VERSION_1_1 = 3,
        };

        // This enum must follow the exact ordering in the corresponding file from the native DLL.
        public enum ErrorCodes
        {
            /** No error occurred */
            CL_ERR_NO_ERR = 0,
            /**
             * An operation in progress did not complete within the specified timeout period.
             *
             * @see clSerialRead clSerialWrite
             */
            CL_ERR_TIMEOUT = -10004,
        };
        #endregion





        #region Public Functions


        /// <summary>
        /// The cast passes the number through unchanged, so each ErrorCodes member must carry the
        /// same value as its ManagedCLErrors counterpart.
        /// </summary>
        public static string GetErrorText(CLAllSerial.ErrorCodes ErrorCode)
        {
            return ManagedCLCommCLAllSerial.getErrorText((ManagedCLErrors)ErrorCode);
        }

        public static uint GetNumPorts()
        {
            return ManagedCLCommCLAllSerial.getNumPorts();
        }


        /// <summary>
        /// Needs no instance or prior init; the results come back through the three ref parameters.
        /// </summary>
        public static void GetPortInfo(uint SerialIndex, ref string ManufacturerName, ref string PortID, ref uint Version)
        {
            ManagedCLCommCLAllSerial.getPortInfo(SerialIndex, ref ManufacturerName, ref PortID, ref Version);
        }

        #endregion


        /// <summary>
        /// Every instance member goes through this object, and the static members never touch it,
        /// so two instances hold two independent port objects.
        /// </summary>
        private ManagedCLCommCLAllSerial m_port = new ManagedCLCommCLAllSerial();



        public static void BFSVersion(ref uint majorVersionRef, ref uint minorVersionRef)
        {
            ManagedCLCommCLAllSerial.bfsVersion(ref majorVersionRef, ref minorVersionRef);
        }

        

        public void SerialInit(uint SerialIndex)
        {
            m_port.serialInit(SerialIndex);
        }

        public void BFSerialInit(uint BoardIndex)
        {
            m_port.bfSerialInit(BoardIndex);
        }

        public void BFSWConnectorSerialInit(uint Switch , uint Connector)
        {
            m_port.bfSWConnectorSerialInit(Switch , Connector);
        }


        public bool Initialized
        {
            get
            {
                return m_port.hasInit();
            }
        }

        public bool PortIsBF
        {
            get
            {
                return m_port.hasBFSerial();
            }
        }


        public uint PortIndex
        {
            get
            {
                // Reading the index before any init call throws here rather than returning a
                // meaningless number.
                if (!Initialized)
                {
                    throw new System.ApplicationException("The serial interface is uninitialized.");
                }
                return m_port.getSerialIndex();
            }
        }


        public uint BoardNumber
        {
            get
            {
                if (!Initialized)
                {
                    throw new System.ApplicationException("The serial interface is uninitialized.");
                }
                    return m_port.getBoardNumber();
            }
        }  

        public void GetBoardSWConnector(ref uint Switch , ref uint Connector)
        {
            if (!Initialized)
            {
                throw new System.ApplicationException("The serial interface is uninitialized.");
            }
                m_port.getSWConnector(ref Switch , ref Connector);
        }  

        /// <summary>
        /// Fetches both values through GetBoardSWConnector and keeps only the switch, so it also
        /// throws when uninitialized; BoardConnector below does the same for the other value.
        /// </summary>
        public uint BoardSwitch
        {
            get
            {
                uint Switch = 0;
                uint Connector = 0;
                GetBoardSWConnector(ref Switch, ref Connector);
                return Switch;
            }
        }

        public uint BoardConnector
        {
            get
            {
                uint Switch = 0;
                uint Connector = 0;
                GetBoardSWConnector(ref Switch, ref Connector);
                return Connector;
            }
        }



        /// <summary>
        /// Method which closes the serial connection.
        /// </summary>
        public void SerialClose()
        {
            m_port.serialClose();
        }



        /// <summary>
        /// Returns whatever count the port call reports, with no timeout translation.
        /// </summary>
        public uint SerialWrite(string Message,  uint SerialTimeout)
        {
            return m_port.serialWrite(Message , SerialTimeout);
        }


        /// <summary>
        /// BufferSize is the count of bytes to send and must not exceed Buffer.Length, or BlockCopy
        /// throws ArgumentException; on return it holds the count the port reports. BlockCopy keeps
        /// bit patterns, so byte 200 goes out as sbyte -56. A TimeoutException becomes
        /// CL_ERR_TIMEOUT and leaves BufferSize unchanged.
        /// </summary>
        public CLAllSerial.ErrorCodes SerialWrite(byte[] Buffer, ref uint BufferSize , uint SerialTimeout)
        {
            try
            {
                sbyte[] managedBuffer = new sbyte[BufferSize];
                System.Buffer.BlockCopy(Buffer, 0, managedBuffer, 0, (int)BufferSize);
                BufferSize = m_port.serialWrite(managedBuffer, SerialTimeout);
            }
            catch (System.TimeoutException)
            {
                return ErrorCodes.CL_ERR_TIMEOUT;
            }

            return ErrorCodes.CL_ERR_NO_ERR;
        }

        public uint SerialWrite(sbyte[] Buffer , uint SerialTimeout)
        {
            return m_port.serialWrite(Buffer , SerialTimeout);
        }  

        /// <summary>
        /// Sends the whole array; unlike the ref overload, a timeout exception is not caught here.
        /// </summary>
        public uint SerialWrite(byte[] Buffer, uint SerialTimeout)
        {
            sbyte[] managedBuffer = new sbyte[Buffer.Length];
            System.Buffer.BlockCopy(Buffer, 0, managedBuffer, 0, Buffer.Length);
            return m_port.serialWrite(managedBuffer , SerialTimeout);
        }  




        public string SerialRead(uint NumBytesToRead, uint SerialTimeout)
        {
            return m_port.serialReadString(NumBytesToRead , SerialTimeout);
        }


        /// <summary>
        /// BufferSize goes in as the number of bytes requested and comes out as the number actually
        /// returned, and Buffer must be at least that long. On TimeoutException the read fails
        /// before either is assigned, so Buffer and BufferSize keep their old contents.
        /// </summary>
        public CLAllSerial.ErrorCodes SerialRead(byte[] Buffer, ref uint BufferSize, uint SerialTimeout)
        {

            try
            {
                sbyte[] bytesRead = m_port.serialRead(BufferSize, SerialTimeout);
                BufferSize = (uint)bytesRead.Length;
                System.Buffer.BlockCopy(bytesRead, 0, Buffer, 0, (int)BufferSize);

             

            }
            catch (System.TimeoutException)
            {
                return ErrorCodes.CL_ERR_TIMEOUT;
            }

            return ErrorCodes.CL_ERR_NO_ERR;

        }


        /// <summary>
        /// Hands back the port's array directly, with no caller buffer and no exception
        /// translation.
        /// </summary>
        public sbyte[] SerialReadArray(uint NumBytesToRead, uint SerialTimeout)
        {
            return m_port.serialRead(NumBytesToRead, SerialTimeout);
        }  





        public string SerialReadEx(uint NumBytesToRead, uint SerialTimeout)
        {
            // The flag is local and discarded, so this overload gives the caller no sign that the
            // timeout expired.
            Boolean TimeoutExceeded = false;
            return m_port.serialReadStringEx(NumBytesToRead, SerialTimeout, ref TimeoutExceeded);
        }


        public string SerialReadEx(uint NumBytesToRead, uint SerialTimeout , out Boolean TimeoutExceeded)
        {
            TimeoutExceeded = false;
            return m_port.serialReadStringEx(NumBytesToRead, SerialTimeout , ref TimeoutExceeded);
        }




        /// <summary>
        /// Timeouts arrive as a flag rather than an exception, so the bytes that did come back are
        /// still copied and counted. For example, asking for 10 and receiving 4 leaves BufferSize
        /// at 4 and returns CL_ERR_TIMEOUT.
        /// </summary>
        public CLAllSerial.ErrorCodes SerialReadEx(byte[] Buffer, ref uint BufferSize, uint SerialTimeout)
        {

            Boolean TimeoutExceeded = false;
            sbyte[] bytesRead = m_port.serialReadEx(BufferSize, SerialTimeout , ref TimeoutExceeded);
            BufferSize = (uint)bytesRead.Length;
            System.Buffer.BlockCopy(bytesRead, 0, Buffer, 0, (int)BufferSize);

            if (TimeoutExceeded)
            {
                return ErrorCodes.CL_ERR_TIMEOUT;
            }

            return ErrorCodes.CL_ERR_NO_ERR;


        }


        /// <summary>
        /// Same discarded-flag behaviour as the string overload without an out parameter.
        /// </summary>
        public sbyte[] SerialReadArrayEx(uint NumBytesToRead, uint SerialTimeout)
        {
            Boolean TimeoutExceeded = false;
            return m_port.serialReadEx(NumBytesToRead, SerialTimeout , ref TimeoutExceeded);
        }  

        public sbyte[] SerialReadArrayEx(uint NumBytesToRead, uint SerialTimeout, out Boolean TimeoutExceeded)
        {
            TimeoutExceeded = false;
            return m_port.serialReadEx(NumBytesToRead, SerialTimeout , ref TimeoutExceeded);
        }  


        public void FlushPort()
        {
            m_port.flushPort();
        }


        public uint GetNumBytesAvail()
        {
            return m_port.getNumBytesAvail();
        }




        /// <summary>
        /// Enumerated type used to hold the BaudRate defines from the native DLL. This enum is made flags based so that
        /// single variables can hold multiple baud rates.
        /// </summary>
        [Flags]
        public enum BaudRates
        {
            /// <summary>
            /// Each rate occupies one bit, so sets combine with |; for example 0x3F is bits 0 to 5,
            /// meaning 9600 through 230400.
            /// </summary>
            CL_BAUDRATE_9600 = 0x00000001,
            CL_BAUDRATE_19200 = 0x00000002,
            CL_BAUDRATE_38400 = 0x00000004,
            CL_BAUDRATE_57600 = 0x00000008,
            CL_BAUDRATE_115200 = 0x00000010,
            CL_BAUDRATE_230400 = 0x00000020,
            CL_BAUDRATE_460800 = 0x00000040,
            CL_BAUDRATE_921600 = 0x00000080,
        };

        /// <summary>
        /// This function returns a set of baud rates that are supported by the serial interface.
        /// </summary>
        /// <returns></returns>
        public CLAllSerial.BaudRates GetSupportedBaudRates()
        {


            // The result is a bit set; test a single rate with & against a member rather than with
            // ==.
            return (CLAllSerial.BaudRates)m_port.getSupportedBaudRates();
        }


        public void SetBaudRate(CLAllSerial.BaudRates BaudRate)
        {   
            // The value is passed on as is, so a combination of bits or an undefined bit such as
            // 512 reaches the port call unchanged and is left to it to reject.
            m_port.setBaudRate((ManagedCLBaudRate)BaudRate);
        }





        public void BFSerialSettings(CLAllSerial.BaudRates baudRate, CLAllSerial.DataBits dataBits, CLAllSerial.Parity parity , CLAllSerial.StopBits stopBits)
        {

            // All four settings are cast by number into the managed enums, so each enum here must
            // keep the numbering of its managed counterpart.
            m_port.bfSerialSettings((ManagedCLBaudRate)baudRate, (ManagedCLDataBits)dataBits, (ManagedCLParity)parity, (ManagedCLStopBits)stopBits);
            
        } 

        public string BFSerialRead(uint MaxBytesToRead)
        {
            return m_port.bfSerialReadString(MaxBytesToRead);
        } 

        /// <summary>
        /// Follows the same BufferSize contract as SerialRead but with no timeout. An
        /// OperationCanceledException becomes BFCL_WARN_SIG_CANCEL, with Buffer and BufferSize left
        /// unchanged.
        /// </summary>
        public CLAllSerial.BFCLErrorCodes BFSerialRead(byte[] Buffer, ref uint BufferSize)
        {
            try
            {
                sbyte[] bytesRead = m_port.bfSerialRead(BufferSize);
                BufferSize = (uint)bytesRead.Length;
                System.Buffer.BlockCopy(bytesRead, 0, Buffer, 0, bytesRead.Length);
            }
            catch (System.OperationCanceledException)
            {
                return BFCLErrorCodes.BFCL_WARN_SIG_CANCEL;
            }

            return BFCLErrorCodes.BF_OK;
        }

        public sbyte[] BFSerialReadArray(uint MaxBytesToRead)
        {
            return m_port.bfSerialRead(MaxBytesToRead);
        }

        public void BFSerialCancelRead()
        {
            m_port.bfSerialCancelRead();
        } 

        public CLAllSerial.BaudRates BFGetBaudRate()
        {
            return (CLAllSerial.BaudRates)m_port.bfGetBaudRate();
        }



        public enum DataBits
        {
            /// <summary>
            /// These values are codes, not bit counts: 0 selects 5 data bits, up to 3 for 8.
            /// </summary>
            DataBits_5  = 0x0000,
            DataBits_6  = 0x0001,
            DataBits_7  = 0x0002,
            DataBits_8  = 0x0003
        };


        public enum StopBits
        {
            StopBits_1  = 0x0000,
            StopBits_15 = 0x0001,
            StopBits_2  = 0x0002
        };


        public enum Parity
        {
            ParityEven = 0x0000,
            ParityOdd  = 0x0001,
            ParityNone = 0x0002
        };




        /// <summary>
        /// Kept apart from ErrorCodes; only the byte-array BFSerialRead returns these.
        /// </summary>
        public enum BFCLErrorCodes
        {
            BF_OK                       =   0,
            BFCL_WARN_SIG_CANCEL        =   -1015,
            
        };


    }
}
