// Stand-in for Mono.Android's Android.Runtime.JniHandleOwnership: how a wrapper takes a Java handle (no JVM here).
namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}
}
