using System;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Checks the signature of a licence key against the product's public key (the License.xml
	/// resource) for the given key flags.
	/// </summary>
	internal static class LicenseValidator
	{
		internal static bool VerifySignature(GraphicsOptions flags, string signature, ref RenderFlags errors)
		{
			string message = Convert.ToBase64String(BitConverter.GetBytes((int)flags));
			bool alternate;
			return LicenseHelper.TryValidateLicense(null, message, signature, out alternate, ref errors);
		}
	}
}
