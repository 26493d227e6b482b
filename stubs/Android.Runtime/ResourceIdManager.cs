// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager: resource ids here are the fixed ones in Resource.designer.cs.
namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
			// Nothing to renumber: one app, its library ids are final.
		}
	}
}
