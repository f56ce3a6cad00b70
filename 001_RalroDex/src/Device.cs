/*
 * Wraps one ManagedRalroDexDevice per Device and forwards board selection, open state, board
 * identification and node lookup to it. The Open overloads choose a board by number, by switch and
 * connector, or by number plus an existing handle. Node names are read from the device. GetNode
 * turns the returned managed node into a typed wrapper through BaseNode.Create and hands this
 * Device to it, so that child nodes built later can reach the same device.
 */
using System;

namespace RalroDex
{
    public class Device
    {
        /// <summary>
        /// Static, so the board count can be read before any Device is created or opened.
        /// </summary>
        public static uint BoardCount
        {
            get
            {
                return ManagedRalroDexDevice.BoardCount();
            }
        }

        public void Open(UInt32 BoardNumber)
        {
            this.m_device.Open(BoardNumber);
        }
        public void OpenSWConnector(UInt32 Switch, UInt32 Connector)
        {
            this.m_device.OpenSWConnector(Switch, Connector);
        }
        public void Open(UInt32 BoardNumber, System.IntPtr BoardHandle)
        {
            this.m_device.Open(BoardNumber, BoardHandle);
        }
        public void Close()
        {
            this.m_device.Close();
        }

        public bool IsOpen
        {
            get
            {
                // The property and GetIsOpen give the same result; each read asks m_device again
                // and nothing is cached here.
                return this.GetIsOpen();
            }
        }
        public bool GetIsOpen()
        {
            return this.m_device.IsOpen();
        }

        public UInt32 BoardNumber
        {
            get
            {
                return this.m_device.GetBoardNumber();
            }
        }
        public UInt32 GetBoardNumber()
        {
            // Goes through the property, so both forms make one fresh call to m_device.
            return this.BoardNumber;
        }

        public UInt32 BoardSwitch
        {
            get
            {
                // Switch and connector come back from a single call; this getter keeps only the
                // switch. Reading BoardSwitch and BoardConnector one after the other makes two
                // device calls, so GetBoardSWConnector is the cheaper choice when both are needed.
                UInt32 swtch = 0;
                UInt32 connector = 0;
                this.m_device.GetBoardSWConnector(ref swtch, ref connector);
                return swtch;
            }
        }
        public UInt32 GetBoardSwitch()
        {
            return this.BoardSwitch;
        }

        public UInt32 BoardConnector
        {
            get
            {
                UInt32 swtch = 0;
                UInt32 connector = 0;
                this.m_device.GetBoardSWConnector(ref swtch, ref connector);
                return connector;
            }
        }
        public UInt32 GetBoardConnector()
        {
            return this.BoardConnector;
        }

        public void GetBoardSWConnector(ref UInt32 Switch, ref UInt32 Connector)
        {
            this.m_device.GetBoardSWConnector(ref Switch, ref Connector);
        }

        public string[] NodeNames
        {
            get
            {
                return this.GetNodeNames();
            }
        }
        public string[] GetNodeNames()
        {
            return this.m_device.GetNodeNames();
        }

        public bool NodeExists(string name)
        {
            return this.m_device.NodeExists(name);
        }
        public BaseNode GetNode(string name)
        {
            // Create returns null for any node type it doesn't list, so callers should test the
            // result, for example with the bool conversion on BaseNode.
            return BaseNode.Create(this, this.m_device.GetNode(name));
        }

        /// <summary>
        /// Made together with the Device and kept for its whole life; every instance member
        /// forwards to this object.
        /// </summary>
        private ManagedRalroDexDevice m_device = new ManagedRalroDexDevice();
    }
}
