/*
 * Named COM result codes, for comparing against the raw int values that PreserveSig interop
 * methods return.
 */
using System.Reflection;

namespace Aldedor.COM
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal struct HRESULT
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		/// <summary>
		/// Failure codes have the severity bit set, so as a signed int they are negative. The
		/// success codes S_OK and S_FALSE are zero and one.
		/// </summary>
		public const int E_PENDING = -2147483638;
		public const int E_NOTIMPL = -2147467263;
		public const int E_NOINTERFACE = -2147467262;
		public const int E_POINTER = -2147467261;
		public const int E_ABORT = -2147467260;
		public const int E_FAIL = -2147467259;
		public const int E_ACCESSDENIED = -2147024891;
		public const int E_HANDLE = -2147024890;
		public const int E_INVALIDARG = -2147024809;
		public const int E_UNEXPECTED = -2147418113;
	}
}
