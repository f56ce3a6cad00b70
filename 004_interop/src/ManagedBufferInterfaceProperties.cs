/// <summary>
/// Holds a native Properties pointer without freeing it. The copy constructor and op_Assign share
/// the other wrapper's pointer, and the parameterless constructor is private, so callers must pass
/// in a pointer or a wrapper.
/// </summary>
public class ManagedBufferInterfaceProperties
{
	private unsafe BufferAcquisition.BufferInterface.Properties* m_properties;

	private unsafe ManagedBufferInterfaceProperties()
	{
		m_properties = null;
	}

	public unsafe ManagedBufferInterfaceProperties(ManagedBufferInterfaceProperties other)
	{
		m_properties = other.m_properties;
	}

	public unsafe ManagedBufferInterfaceProperties(BufferAcquisition.BufferInterface.Properties* mbi)
	{
		m_properties = mbi;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public unsafe ManagedBufferInterfaceProperties op_Assign(ManagedBufferInterfaceProperties other)
	{
		if (this != other)
		{
			m_properties = other.m_properties;
		}
		return this;
	}
};
