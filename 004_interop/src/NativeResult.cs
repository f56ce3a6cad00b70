using System;

/// <summary>
/// Turns the native SDK's failure codes into exceptions that carry the SDK's text for the code.
/// </summary>
internal static class NativeResult
{
	internal static void Check(int code)
	{
		if (code == (int)ManagedCLErrors.CLErrTimeout)
		{
			throw new TimeoutException(Module1.GetErrorText(code));
		}
		if (code == (int)ManagedBFCLReturnCodes.BFCLWarnSigCancel)
		{
			throw new OperationCanceledException(Module1.GetErrorText(code));
		}
		if (code < 0)
		{
			throw new ApplicationException(Module1.GetErrorText(code));
		}
	}
}
