// Stand-in for Mono.Android's Java.Lang.Class: a runtime type, here a .NET Type.
using System;

namespace Java.Lang
{
	public sealed class Class : Object
	{
		private readonly Type type;

		private Class(Type type)
		{
			this.type = type;
		}

		public static Class FromType(Type type)
		{
			return new Class(type);
		}

		/// <summary>True when the object is of this class (span filters use it).</summary>
		public bool IsInstance(Object obj)
		{
			return obj != null && type.IsInstanceOfType(obj);
		}
	}
}
