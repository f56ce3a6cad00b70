using System;
using System.Linq;

/// <summary>
/// Zero means success and every failure is negative, so a caller can test for an error with a sign
/// check.
/// </summary>
public enum ManagedCLErrors
{
	CLErrNoErr = 0,
	CLErrBufferTooSmall = -10001,
	CLErrManuDoesNotExis = -10002,
	CLErrPortInUse = -10003,
	CLErrTimeout = -10004,
	CLErrInvalidIndex = -10005,
	CLErrInvalidReference = -10006,
	CLErrErrorNotFound = -10007,
	CLErrBaudRateNotSupported = -10008,
	CLErrOutOfMemory = -10009,
	CLErrRegistryKeyNotFound = -10010,
	CLErrInvalidPtr = -10011,
	CLErrUnableToLoadDll = -10098,
	CLErrFunctionNotFound = -10099,
};

public enum ManagedCLBaudRate
{
	/// <summary>
	/// Each rate is a single distinct bit, so several rates can be OR'd into one mask of supported
	/// rates.
	/// </summary>
	CLBaudRate9600 = 0x1,
	CLBaudRate19200 = 0x2,
	CLBaudRate38400 = 0x4,
	CLBaudRate57600 = 0x8,
	CLBaudRate115200 = 0x10,
	CLBaudRate230400 = 0x20,
	CLBaudRate460800 = 0x40,
	CLBaudRate921600 = 0x80
}

public enum ManagedCLDataBits
{
	/// <summary>
	/// Values are ordinals 0 to 3, not bit counts: CLDataBits8 is 3, so never pass the number of
	/// bits directly.
	/// </summary>
	CLDataBits5,
	CLDataBits6,
	CLDataBits7,
	CLDataBits8
}

public enum ManagedCLParity
{
	/// <summary>
	/// Values are implicit ordinals, so reordering members changes the codes.
	/// </summary>
	CLParityEven,
	CLParityOdd,
	CLParityNone
}

public enum ManagedCLStopBits
{
	CLStopBits1,
	CLStopBits15,
	CLStopBits2
}

public enum ManagedBFCLReturnCodes
{
	BFCLOk = 0,
	BFCLErrorSerNotFound = -1000,
	BFCLErrorBrdNotFound = -1001,
	BFCLErrorBrdOpen = -1002,
	BFCLErrorThre = -1003,
	BFCLErrorTemt = -1004,
	BFCLErrorFifoEn = -1005,
	BFCLErrorRcvrFifo = -1006,
	BFCLErrorBaudRate = -1008,
	BFCLErrorDataBits = -1009,
	BFCLErrorParity = -1010,
	BFCLError15Stop5Data = -1011,
	BFCLError2Stop5Data = -1012,
	BFCLErrorStopBits = -1013,
	BFCLErrorNoSignal = -1014,
	BFCLWarnSigCancel = -1015,
	BFCLErrorNoStruc = -1016,
	BFCLErrorNullPtr = -1017,
	BFCLErrorBytesAvail = -1018,
	BFCLErrorFlushPort = -1019,
	BFCLErrorDataIn = -1020
}

public enum ManagedRalroDexNodeType
{
	Unknown = 0,
	Value = 1,
	Base = 2,
	Integer = 3,
	Boolean = 4,
	Command = 5,
	Float = 6,
	String = 7,
	Register = 8,
	Category = 9,
	Enumeration = 10,
	EnumEntry = 11,
	Port = 12
};

public enum ManagedRalroDexAccess
{
	Unknown = 0,
	NI = 1,
	NA = 2,
	RO = 3,
	WO = 4,
	RW = 5
}

public enum ManagedTrigModes
{
	FreeRun = 1,
	OneShot = 2,
	AcquisitionCommand = 3,
	ContinuousData = 5,
	OneShotStartStop = 21
}

public enum ManagedTrigPolarity
{
	AssertedHigh = 30,
	AssertedLow = 31
}

public enum ManagedTrait
{
	R2 = 0,
	Rv = 1,
	R64 = 2,
	R64Board = 3,
	CL = 4,
	R3 = 5,
	PMC = 6,
	PLDA = 7,
	StreamSyncDMA = 8,
	Kbn = 9,
	Kbn4 = 10,
	Kbn2 = 11,
	KbnBase = 12,
	KbnFull = 13,
	Neon = 14,
	NeonBase = 15,
	NeonD = 16,
	NeonQ = 17,
	NeonDif = 18,
	Alta = 19,
	AltaAN = 20,
	AltaCO = 21,
	AltaYPC = 22,
	Alta1 = 23,
	Alta2 = 24,
	Alta4 = 25,
	Master = 26,
	Slave = 27,
	EncDiv = 28,
	NTG = 29,
	KbnCXP = 30,
	KbnCXP1 = 31,
	KbnCXP2 = 32,
	KbnCXP4 = 33,
	Gn2 = 34,
	Ctn = 35,
	CXP = 36,
	CtnCXP2 = 37,
	CtnCXP4 = 38,
	Axn = 39,
	AxnII = 40,
	CtnII = 41,
	Axn1xE = 42,
	Axn2xE = 43,
	Axn2xB = 44,
	Axn4xB = 45,
	Aon = 46,
	AonCXP1 = 47,
	AonII = 48,
	Clx = 49,
	ClxCXP2 = 50,
	ClxCXP4 = 51,
	Synthetic = 52,
	HasSerialPort = 53
}

/// <summary>
/// Unknown needs the uint base type because 0xffffffff does not fit in int.
/// </summary>
public enum ManagedBoardModel : uint
{
	RR11 = 0x01001,
	RR12 = 0x01002,
	RR13 = 0x01003,
	RR14 = 0x01004,
	RR23 = 0x01005,
	RR24 = 0x01006,
	RR44 = 0x01007,
	RV010 = 0x01008,
	RV110 = 0x01009,
	RV220 = 0x0100A,
	RV330 = 0x0100B,
	RV440 = 0x0100C,
	R64Dif = 0x0100D,
	R64ClF = 0x0100E,
	R64ClD = 0x0100F,
	R64DifB = 0x01010,
	R64ClFB = 0x01011,
	R64ClDB = 0x01012,
	R64DifH = 0x01013,
	R64ClFH = 0x01014,
	R64ClDH = 0x01015,
	R64DifHB = 0x01016,
	R64ClFHB = 0x01017,
	R64ClDHB = 0x01018,
	Kbn2D = 0x01019,		/* DIFFERENTIAL BASIC*/
	/// <summary>
	/// Kbn2B shares 0x01019 with Kbn2D, so ToString and switch cannot tell them apart and two case
	/// labels with both names will not compile.
	/// </summary>
	Kbn2B = 0x01019,
	Kbn2F = 0x0101A,		/* DIFFERENTIAL FULL*/
	Kbn4D = 0x0101B,		/* DIFFERENTIAL 4 CHAIN*/
	/// <summary>
	/// Kbn4B shares 0x0101B with Kbn4D.
	/// </summary>
	Kbn4B = 0x0101B,		/* DIFFERENTIAL 4 CHAIN*/
	Kbn4F = 0x0101C,		/* CAMERALINK FULL 4 CHAIN*/
	NeonB = 0x0101D,		/* DIFFERENTIAL BASIC*/
	NeonD = 0x0101E,		/* DIFFERENTIAL FULL*/
	NeonQ = 0x0101F,		/* CAMERALINK FULL*/
	NeonDif = 0x01020,		/* DIFFERENTIAL*/
	Alta1 = 0x01021,		/* ALTAERA 1 CHAIN*/
	Alta2 = 0x01022,		/* ALTAERA 2 CHAINS*/
	Alta4 = 0x01023,		/* ALTAERA 4 CHAINS*/
	AltaCO1 = 0x01024,		/* COAXPRESS 1 CHAIN*/
	AltaCO2 = 0x01025,		/* COAXPRESS 2 CHAINS*/
	AltaCO4 = 0x01026,		/* COAXPRESS 4 CHAINS*/
	KbnCXP1 = 0x01027,		/* COAXPRESS 1 CHAIN*/
	KbnCXP2 = 0x01028,		/* COAXPRESS 2 CHAIN*/
	KbnCXP4 = 0x01029,		/* COAXPRESS 4 CHAIN*/
	/// <summary>
	/// The explicit values keep CtnCXP4 above CtnCXP2 even though it is listed first.
	/// </summary>
	CtnCXP4 = 0x0102B,
	CtnCXP2 = 0x0102A,
	Axn1xE = 0x0102C,
	Axn2xE = 0x0102D,
	Axn2xB = 0x0102F,
	Axn4xB = 0x01030,
	AonCXP1 = 0x01031,
	Unknown = 0xffffffff
}

public enum ManagedSetupOptions
{
	ManagedAbortMissedFrame = 0x00020,
	ManagedDisableAqErrorSig = 0x00040,
	ManagedInvertEvenFrames = 0x00100,
	ManagedInvertOddFrames = 0x00200,
	ManagedOnlyOddLines = 0x00400,
	ManagedOnlyEvenLines = 0x00800,
	ManagedHighFrameRateMode = 0x04000
}

public enum ManagedAcqControlOptions
{
	Wait = 0x100,
	Async = 0x200
}

public enum ManagedWriteOptions
{
	ManSwapRGB = 0x02,
	Pack32To24Bit = 0x04,
	BottomUp = 0x08,
	OverwriteFile = 0x010,
	AFPDF16Files = 0x020,
	AFPDF128Files = 0x40,
	AFPDF1024Files = 0x80,
	TwoXMode = 0x100,
	UnpackPixels = 0x200,
	UnpackPixelsNoSwap = 0x400
}

/// <summary>
/// These codes differ from ManagedFrameDoneReturns, and Stopped and Aborted are ordered the other
/// way there, so never cast one enum to the other.
/// </summary>
public enum ManagedSeqDoneReturns
{
	AcqusitionAborted = 0x10001,
	AcqusitionStopped = 0x10002,
	CleanupCalled = 0x10007
}

public enum ManagedFrameDoneReturns
{
	AcqusitionStopped = 0x10008,
	AcqusitionAborted = 0x10009,
	CleanupCalled = 0x1000A
}

/// <summary>
/// SDKVersion packs Major into the upper bits above a 12-bit Minor: 0x6 &lt;&lt; 12 | 0x401 =
/// 0x6401.
/// </summary>
public enum ManagedSelsaTroVersioning : uint
{
	SDKVersion = 0x6401,
	SDKVersionMajor = 0x6,
	SDKVersionMinor = 0x401
}

public enum ManagedInterfaceType
{
	Analog = 1,
	Differential = 2,
	/// <summary>
	/// Dif and CL are aliases with the same values as Differential and CameraLink, so ToString may
	/// return either name.
	/// </summary>
	Dif = 2,
	CameraLink = 3,
	CL = 3,
	CoaXPress = 4,
	CXP = 4
}

public enum ManagedLutTypes
{
	LUT8And12 = 0x1034,
	LUT16 = 0x1035,
	LUTNone = 0x1036
}

public enum ManagedOpenOptions
{
	Initialize = 0x01,			// Initialize acquisition system hardware
	Exclusive = 0x02,			// Do not let another program open this camera
	NoIntThread = 0x04,			// disable software interrupt thread
	NoCameraOpen = 0x08,		// don't attempt to open or detect the camera
	NoAlreadyOpenMess = 0x020,	// do not display the already open message
	NoOpenErrorMess = 0x040,	// do not display the open error message
	/// <summary>
	/// 0x0E0 includes the 0x020 and 0x040 bits, so setting it also sets NoAlreadyOpenMess and
	/// NoOpenErrorMess, and a test for either of those flags matches it.
	/// </summary>
	SecondProcessOpen = 0x0E0,	// this process wants to open the camera if it's open already
	// if the board has already been opened with this flag, any new opens are allowed
	AllowTwoOpens = 0x0100,		// Two programs can acquire at the same time- mostly for CL API
	NoPoCLChange = 0x0200,		// Do not risk changing the PoCL (camera link power over) signals
	PoCLUpOnly = 0x0400,		// PoCL 3V3 is set, else off, independent bit of AllowTwoOpens
	PoCLCycle = 0x0800,			// cycle the PoCL 3V3 - restart camera connected to PoCL
	/// <summary>
	/// 0x10E0 is 0x1000 plus the SecondProcessOpen bits, so test it with (opts &amp;
	/// SerialPortOpen) == SerialPortOpen; a nonzero test on the mask also matches plain
	/// SecondProcessOpen.
	/// </summary>
	SerialPortOpen = 0x10E0,	// opens the serial port of camera link type boards,
	// it also uses the SecondProcessOpen bits
	NoCxpInit = 0x2000			// prevent the library from initializing the CXP INAC device
}

public enum ManagedInquireParams
{
	Model = 1,
	IDReg = 4,
	/// <summary>
	/// Values are explicit, so listing LUT after IDReg does not change either code.
	/// </summary>
	LUT = 3,
	XSize = 0x10001,
	YSize = 0x10002,
	Format = 0x10003,
	BitsPerPix = 0x10004,
	BytesPerPix = 0x10005,
	AqTimeout = 0x10006,
	FrameSize = 0x10007,
	DisplayFrameSize = 0x10008,
	FrameWidth = 0x10009,
	DisplayFrameWidth = 0x1000A,
	BitsPerPixDisplay = 0x1000B,
	BytesPerPixDisplay = 0x1000C,
	BitsPerSequence = 0x1000D,
	BitsPerSequenceDisplay = 0x1000E
}

public enum ManagedOverwriteMethod
{
	Stop = 0,
	Ignore = 0x03
}

public enum ManagedBufferStatus
{
	/// <summary>
	/// The values match ManagedCirBufferStatus, so Available and Hold are the same codes in both
	/// enums.
	/// </summary>
	Available = 0,
	Hold = 3,
}

public enum ManagedCirBufferStatus
{
	Available = 0,
	Fresh = 1,
	New = 2,
	Hold = 3,
	Queued = 4		// IN THE QUEUE
}

public enum ManagedNTGOutputSignal : uint
{
	OutputCC1 = 0x0001U,
	OutputCC2 = 0x0002U,
	OutputCC3 = 0x0004U,
	OutputCC4 = 0x0008U,
	OutputGP0 = 0x0010U,
	OutputGP1 = 0x0020U,
	OutputGP2 = 0x0040U,
	OutputGP3 = 0x0080U,
	OutputGP4 = 0x0100U,
	OutputGP5 = 0x0200U,
	OutputGP6 = 0x0400U,
	InputTrig = 0x0800U,
	InputEncA = 0x1000U,
	InputEncB = 0x2000U
}

public enum ManagedNTGTrigModes
{
	FreeRun,
	OneShotTrigger,
	OneShotEncoder
}

/// <summary>
/// Holds one frame's data as a raw IntPtr; nothing here tracks how long the memory it points to
/// stays valid.
/// </summary>
public class ManBufferInfo
{
	public IntPtr m_BufData;
	public UInt32 m_FrameCount;
	public BFTimeManaged m_TimeStamp;
	public UInt32 m_BufferNumber;
	public UInt32 m_NumLinesAcquired;
	public UInt32 m_NumItemsOnQueue;
}
