/*
 * Wraps one ManagedCXPRegDevice and exposes its open, close, board-identity and register or data
 * read and write calls as a .NET class, each method forwarding straight to that instance. Board
 * identity is offered both as properties and as Get methods that return those properties.
 */
using System;

namespace CXPReg
{
  public class Device
  {
    /// <summary>
    /// Created with the Device and kept for its lifetime, so open state lives in this instance.
    /// </summary>
    private ManagedCXPRegDevice m_device = new ManagedCXPRegDevice();

    public bool IsOpen
    {
      get
      {
        return m_device.isOpen();
      }
    }
    public bool IsBoardOpen()
    {
      return IsOpen;
    }
    public bool IsCxp
    {
      get
      {
        return m_device.isCxp();
      }
    }
    public bool GetIsCxp()
    {
      return IsCxp;
    }
    public uint BoardNumber
    {
      get
      {
        return m_device.getBoardNumber();
      }
    }
    public uint GetBoardNumber()
    {
      return BoardNumber;
    }
    public uint BoardSwitch
    {
      get
      {
        // C# requires both locals to be assigned before passing them by ref; only the switch is
        // returned, so reading switch and connector separately costs two calls.
        UInt32 Switch = 0;
        UInt32 Connector = 0;
        m_device.getBoardSWConnector(ref Switch, ref Connector);
        return Switch;
      }
    }
    public uint GetBoardSwitch()
    {
      return BoardSwitch;
    }
    public uint BoardConnector
    {
      get
      {
        UInt32 Switch = 0;
        UInt32 Connector = 0;
        m_device.getBoardSWConnector(ref Switch, ref Connector);
        return Connector;
      }
    }
    public uint GetBoardConnector()
    {
      return BoardConnector;
    }
    /// <summary>
    /// Fills both of the caller's variables in one call.
    /// </summary>
    public void GetBoardSWConnector(ref uint Switch, ref uint Connector)
    {
      m_device.getBoardSWConnector(ref Switch, ref Connector);
    }

    public void Open(uint boardNumber)
    {
      m_device.open(boardNumber);
    }
    public void OpenSWConnector(uint Switch, uint Connector)
    {
      m_device.openSWConnector(Switch, Connector);
    }
    public void Close()
    {
      m_device.close();
    }
    public uint CXPReadReg(uint address)
    {
      return m_device.readReg(address);
    }
    /// <summary>
    /// The overloads taking a link pass it as the first argument; the others use the shorter native
    /// call.
    /// </summary>
    public uint CXPReadReg(uint link, uint address)
    {
      return m_device.readReg(link, address);
    }
    public void CXPWriteReg(uint address, uint value)
    {
      m_device.writeReg(address, value);
    }
    public void CXPWriteReg(uint link, uint address, uint value)
    {
      m_device.writeReg(link, address, value);
    }
    /// <summary>
    /// bytes is forwarded as the requested length; the returned array comes unchanged from the
    /// wrapped device.
    /// </summary>
    public byte[] CXPReadData(uint address, uint bytes)
    {
      return m_device.readData(address, bytes);
    }
    public byte[] CXPReadData(uint link, uint address, uint bytes)
    {
      return m_device.readData(link, address, bytes);
    }
    public void CXPWriteData(uint address, Byte[] data)
    {
      m_device.writeData(address, data);
    }
    public void CXPWriteData(uint link, uint address, Byte[] data)
    {
      m_device.writeData(link, address, data);
    }
  }
}
