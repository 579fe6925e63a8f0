using System;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// What a licence tells about itself: whether and when it expires, its serial and message.
	/// </summary>
	public interface ILicense
	{
		bool Expires { get; }

		bool Expired { get; }

		string Serial { get; }

		string Message { get; }

		int DaysRemaining { get; }

		DateTime ActivationDate { get; }
	}
}
