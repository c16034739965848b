// Stand-in for the Boo language runtime (Boo.Lang.Runtime): the conversions that the Boo-compiled
// scripts call.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Boo's truth rules: null, false, zero and "" are false.</summary>
		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool b) return b;
			if (value is string s) return s.Length != 0;
			if (value is IConvertible) return Convert.ToDouble(value) != 0;
			return true;
		}

		/// <summary>Unboxes any boxed number to an int, e.g. a boxed float 3.0 to 3.</summary>
		public static int UnboxInt32(object value)
		{
			return value is int i ? i : (int)Convert.ToDouble(value);
		}
	}
}
