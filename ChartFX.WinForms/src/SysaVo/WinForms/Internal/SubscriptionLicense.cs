namespace SysaVo.WinForms.Internal
{
	using Microsoft.Win32;
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Threading;

	/// <summary>
	///		<see cref="License"/> object implementation for subscription licenses.
	/// </summary>
	internal sealed class SubscriptionLicense : License, ILicense
	{
		#region Public Keys

		/// <summary>
		///		Public key token the executing assembly is expected to be signed with.
		/// </summary>
		internal const string ExpectedAssemblyToken = @"a1878e2052c08dce";

		#endregion

		#region Private Constants

		private const int CheckInterval = 6;

		/// <summary>
		///		Registry node for the subscription reminder data.
		/// </summary>
		private const string RegistryNode = @"Software\SysaVo, Inc.\Subscription";

		#endregion

		#region Private Variables

		private Type _type;
		private string _key;
		private GraphicsOptions _flags;
		private RenderFlags _errorFlags;
		private DateTime _activationDate;
		private int _serialSeed;
		private int _subscriptionDays;
		private int _usageDays;
		private char _expires;
		private char _component;
		private string _message;
		private Direction _source;
		private string _primaryMessage;
		private string _secondaryMessage;
		private bool _signatureVerified;
		private string _serial;
		private string _extraValues;
		private string _signature;
		private string _caller;
		private string _callerApp;
		private static int _usageCount;
		private static bool _usagePending;
		private bool _activated;

		#endregion

		#region "Construction / Destruction"

		/// <summary>
		///		Initializes a new <see cref="SubscriptionLicense"/> object.
		/// </summary>
		/// <param name="type">Type this lincense was granted for.</param>
		/// <param name="licenseKey">License key value.</param>
		/// <param name="designMode">Whether designtime license needs to be generated.</param>
		/// <param name="flags">License flags to force.</param>
		public SubscriptionLicense(Type type, string licenseKey, bool designMode, RenderFlags flags)
			: this(type)
		{
			_key = licenseKey;

			if (flags != 0)
				_errorFlags |= flags;

			Parse(designMode);
		}

		/// <summary>
		///		Initializes a new <see cref="SubscriptionLicense"/> object.
		/// </summary>
		/// <param name="type">Type this lincense was granted for.</param>
		public SubscriptionLicense(Type type)
		{
			_type = type;
			_errorFlags = RenderFlags.First;
			_subscriptionDays = 30;
			_expires = 'T';
			_component = 'T';
			_source = Direction.Fourth;
			_serial = string.Empty;
		}

		/// <summary>
		///		Loads key from the manifest resources that was previously saved to the stream.
		/// </summary>
		/// <param name="stream">Stream to load the key from.</param>
		public void LoadFromStream(Stream stream)
		{
			string line;
			bool found = false;

			using (StreamReader sr = new StreamReader(stream))
			{
				// the key follows the first empty line
				while (true)
				{
					try
					{
						line = sr.ReadLine();
					}
					catch
					{
						break;
					}

					if (line == null)
						break;

					if (line.Length == 0)
					{
						found = true;
						break;
					}
				}

				if (found)
					SetLicenseKey(sr.ReadToEnd());
			}
		}

		/// <summary>
		///		Sets the license key.
		/// </summary>
		/// <param name="value">Value.</param>
		public void SetLicenseKey(string value)
		{
			_key = value;
			Parse(false);
		}

		#endregion

		#region ILicense implementation

		/// <summary>
		///		Gets license key value.
		/// </summary>
		public override string LicenseKey
		{
			get { return _key; }
		}

		/// <summary>
		///		Releases resources.
		/// </summary>
		public override void Dispose()
		{
			// we don't have unmanaged resources; disposing is not needed
			return;
		}

		#endregion

		#region Parser

		/// <summary>
		///		Breaks key data and signature into individual lines.
		/// </summary>
		/// <param name="line">License key existing of two lines.</param>
		/// <param name="key">Key data line (without CRLF).</param>
		/// <param name="signature">Signature line (without CRLF).</param>
		private static void SplitKeyData(string line, out string key, out string signature)
		{
			int idx = line.IndexOf("\r\n");

			key = (idx < 0) ? line : line.Substring(0, idx);

			if (idx < 0)
				signature = null;
			else
				signature = line.Substring(idx + 2);
		}

		/// <summary>
		///		Parses license key.
		/// </summary>
		/// <param name="designMode">Whether designtime license needs to be generated.</param>
		private void Parse(bool designMode)
		{
			string signature;
			string key;
			byte[] data;
			MemoryStream ms;
			BinaryReader br;
			string value;

			// State from an earlier key is reset first because SetLicenseKey can call Parse again
			// on the same object.
			_signature = null;
			_caller = _callerApp = null;
			_errorFlags |= RenderFlags.Second;

			if (_key == null)
				return;

			SplitKeyData(_key, out key, out signature);

			// A key without a CRLF-separated signature line replaces all error flags, including
			// those forced by the constructor.
			if (signature == null)
			{
				_errorFlags = RenderFlags.Fifth;
				return;
			}

			try
			{
				data = Convert.FromBase64String(key);
			}
			catch
			{
				// An undecodable key keeps the error flags, with Second added, and leaves _key
				// set.
				return;
			}

			ms = new MemoryStream(data, false);
			br = new BinaryReader(ms);

			// The fields must be read in exactly this order. The flag bits in the header say which
			// fields are present, and skipping or reordering one read shifts every value after it.
			br.ReadInt32();
			_flags |= (GraphicsOptions)br.ReadInt32();

			// the key only carries the error state
			if ((_flags & GraphicsOptions.TwentyFirst) != 0)
			{
				// A key with TwentyFirst set stops here, so no later field, signature or caller
				// check is applied.
				_errorFlags = (RenderFlags)br.ReadInt32();
				return;
			}

			if ((_flags & GraphicsOptions.First) != 0)
			{
				// store the day only, in UTC
				_activationDate = DateTime.SpecifyKind(DateTime.FromOADate(br.ReadDouble()).Date, DateTimeKind.Utc);
			}

			if ((_flags & GraphicsOptions.Second) != 0)
				_serialSeed = br.ReadInt32();

			if ((_flags & GraphicsOptions.Third) != 0)
				_subscriptionDays = br.ReadInt32();
			else
				_subscriptionDays = 0;

			if ((_flags & GraphicsOptions.Bit4) != 0)
				br.ReadInt32();

			if ((_flags & GraphicsOptions.Fifth) != 0)
				_serial = br.ReadString();

			if ((_flags & GraphicsOptions.Sixth) != 0)
				br.ReadString();

			if ((_flags & GraphicsOptions.Seventh) != 0)
				_extraValues = br.ReadString();

			if ((_flags & GraphicsOptions.Tenth) != 0)
				br.ReadInt32();

			if ((_flags & GraphicsOptions.Ninth) != 0)
			{
				value = br.ReadString();

				if (value != null && value.Length > 0)
					_expires = value[0];
			}

			if ((_flags & GraphicsOptions.Eleventh) != 0)
				_usageDays = br.ReadInt32();
			else
				_usageDays = 0;

			if ((_flags & GraphicsOptions.Eighteenth) != 0)
			{
				br.ReadString();
				br.ReadInt32();
			}

			if ((_flags & GraphicsOptions.Eighth) != 0)
				br.ReadString();

			if ((_flags & GraphicsOptions.Thirteenth) != 0)
			{
				value = br.ReadString();

				if (value != null && value.Length > 0)
					_component = value[0];
			}

			if ((_flags & GraphicsOptions.Twelfth) != 0)
				_signature = br.ReadString();

			if ((_flags & GraphicsOptions.Fourteenth) != 0)
				br.ReadString();

			if ((_flags & GraphicsOptions.Fifteenth) != 0)
				_source = (Direction)br.ReadInt32();
			else
				_source = Direction.First;

			if ((_flags & GraphicsOptions.Sixteenth) != 0)
				_primaryMessage = br.ReadString();

			if ((_flags & GraphicsOptions.Seventeenth) != 0)
				_secondaryMessage = br.ReadString();

			// Everything has been read, so the error state from line 210 is cleared. TwentyThird
			// is the flag that EvaluateLicense requires before it will evaluate at all.
			_errorFlags = 0;
			_flags |= GraphicsOptions.TwentyThird | GraphicsOptions.TwentyFifth;
			br.Close();
			ms.Close();

			// The signature is checked only in design mode or when the key has Twentieth set.
			// _signatureVerified keeps a repeated Parse on the same object from checking again.
			if ((designMode || (_flags & GraphicsOptions.Twentieth) != 0) && _signature != null)
			{
				if (!_signatureVerified)
				{
					if (LicenseValidator.VerifySignature(_flags, _signature, ref _errorFlags))
					{
						_signatureVerified = true;
					}
					else if (designMode || (_flags & GraphicsOptions.Twentieth) == 0)
					{
						_errorFlags |= RenderFlags.Nineteenth;
						return;
					}
					else
					{
						// A Twentieth key outside design mode is kept but marked with TwentySixth,
						// and EvaluateLicense then rejects it with Eighteenth.
						_flags |= GraphicsOptions.TwentyFourth | GraphicsOptions.TwentySixth;
						_signatureVerified = true;
					}
				}
			}
			else if (_signature == null && (_flags & GraphicsOptions.Twentieth) != 0)
			{
				_flags |= GraphicsOptions.TwentyFourth | GraphicsOptions.TwentySixth;
			}

			_caller = GetExtraValue("caller");
			_callerApp = GetExtraValue("callerApp");

			if (!string.IsNullOrEmpty(_caller) || !string.IsNullOrEmpty(_callerApp))
				_flags |= GraphicsOptions.TwentySecond;

			// A rejected key is dropped, so LicenseKey returns null afterwards. The background
			// check is still queued with the original text.
			if (!EvaluateLicense())
				_key = null;

			QueueLicenseCheck(key, signature);
		}

		/// <summary>
		///		Queues the validation of the key against the license provider.
		/// </summary>
		/// <param name="key">Key data line.</param>
		/// <param name="signature">Signature line.</param>
		private void QueueLicenseCheck(string key, string signature)
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(CheckLicenseCallback), new string[] { key, signature });
		}

		/// <summary>
		///		Background part of the license validation.
		/// </summary>
		/// <param name="args">Key data and signature.</param>
		private void CheckLicenseCallback(object args)
		{
			string[] sa = (string[])args;
			bool found;
			// This runs on a thread-pool thread and writes _errorFlags, _flags, _subscriptionDays
			// and _expires without a lock, so it can race with the caller that started Parse.
			bool result = LicenseHelper.TryValidateLicense(_type, sa[0], sa[1], out found, ref _errorFlags);

			if (!result || !found)
				return;

			// A validated key gets at most 60 days: a key with no period gets 60, and a longer
			// period is cut to 60.
			_subscriptionDays = (_subscriptionDays == 0) ? 60 : Math.Min(60, _subscriptionDays);

			// Setting First and Third makes EvaluateLicense and ILicense.Expires treat the key as
			// time-limited from now on.
			_flags |= GraphicsOptions.First | GraphicsOptions.Third;
			_expires = 'T';

			SetActivated(true);
			CheckExpired();
		}

		#endregion

		#region Validation

		/// <summary>
		///		Evaluates the parsed license and updates the error flags.
		/// </summary>
		/// <returns>True, when the license is valid; otherwise false.</returns>
		internal bool EvaluateLicense()
		{
			bool usageExpired;
			bool expired;

			// TwentyThird is cleared while evaluating and set again only at the end, so an early
			// false leaves the license not evaluated.
			if ((_flags & GraphicsOptions.TwentyThird) == 0)
				return false;

			_flags &= ~GraphicsOptions.TwentyThird;
			usageExpired = IsUsageExpired();

			if ((_flags & GraphicsOptions.Sixteenth) != 0)
				_message = _primaryMessage;

			if (usageExpired)
			{
				// Once the usage period is over, the secondary message replaces the primary one.
				// The _source bits decide whether TwentyFifth survives in each state.
				_message = _secondaryMessage;

				if ((_source & Direction.Third) == 0)
					_flags &= ~GraphicsOptions.TwentyFifth;
			}
			else if ((_source & Direction.Second) == 0)
			{
				_flags &= ~GraphicsOptions.TwentyFifth;
			}

			// The expiry check applies only when the key has both an activation date and a period.
			if ((_flags & (GraphicsOptions.First | GraphicsOptions.Third)) == (GraphicsOptions.First | GraphicsOptions.Third))
			{
				if (IsSubscription())
					expired = IsBuildAfterSubscription();
				else
					expired = CheckExpired();

				if (expired)
					return false;
			}

			if ((_flags & GraphicsOptions.TwentySixth) != 0)
			{
				_errorFlags = RenderFlags.Eighteenth;
				return false;
			}

			_flags |= GraphicsOptions.TwentyThird;
			_errorFlags = 0;
			return true;
		}

		/// <summary>
		///		Checks whether the running component was built after the subscription ended.
		/// </summary>
		/// <returns>True, when the component is not covered by the subscription.</returns>
		private bool IsBuildAfterSubscription()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();

			// An assembly signed with any other token is always treated as outside the
			// subscription.
			if (LicenseHelper.GetPublicKeyTokenString(assembly) != ExpectedAssemblyToken)
				return true;

			Version version = assembly.GetName().Version;
			// The build date comes from the assembly version: Build counts days since 1 January
			// 2000 and Revision counts two-second steps. For example, Build 6000 and Revision
			// 21600 give 2016-06-05 at 12:00.
			DateTime buildDate = new DateTime(2000, 1, 1).AddDays(version.Build).AddSeconds(version.Revision * 2);
			// The build date is compared with the end of the subscription, not with today, so an
			// expired subscription still covers builds released within its period.
			bool expired = buildDate > _activationDate.AddDays(_subscriptionDays);

			if (expired)
				_errorFlags = RenderFlags.Seventeenth;

			return expired;
		}

		/// <summary>
		///		Checks whether the subscription period is over.
		/// </summary>
		/// <returns>True, when the subscription has expired; otherwise false.</returns>
		private bool CheckExpired()
		{
			if (!IsWithinDays(_subscriptionDays))
			{
				_errorFlags = RenderFlags.Seventeenth;
				return true;
			}

			return false;
		}

		/// <summary>
		///		Checks whether today lies within the given number of days after activation.
		/// </summary>
		/// <param name="days">Number of days.</param>
		/// <returns>True, when today is inside the period; otherwise false.</returns>
		private bool IsWithinDays(int days)
		{
			DateTime today = DateTime.UtcNow.Date;

			// An activation date in the future counts as outside the period. The end day itself is
			// still inside: with activation on the 1st and 30 days, the 31st is inside and the
			// 32nd is not.
			if (today >= _activationDate)
				return today <= _activationDate.AddDays(days);

			return false;
		}

		/// <summary>
		///		Checks whether the usage period of the key is over.
		/// </summary>
		internal bool IsUsageExpired()
		{
			// Zero or a negative value means no usage limit. TryActivate treats -1 separately as a
			// refusal.
			if (_usageDays <= 0)
				return false;

			return !IsWithinDays(_usageDays);
		}

		/// <summary>
		///		Tries to activate the license by verifying its signature.
		/// </summary>
		/// <param name="force">True to verify even when the key does not require it.</param>
		/// <returns>True, when the license is active; otherwise false.</returns>
		internal bool TryActivate(bool force)
		{
			RenderFlags errors;

			if (_usageDays == -1)
				return false;

			if (!force && (_flags & GraphicsOptions.Twentieth) == 0)
				return true;

			if ((_flags & GraphicsOptions.TwentySixth) != 0)
				return false;

			// TwentySeventh records a signature that has already been verified, so it is checked
			// once per license.
			if ((_flags & GraphicsOptions.TwentySeventh) != 0)
				return true;

			errors = 0;

			if (_signature == null)
				return false;

			// The signature is verified as if Twentieth were set, whether or not the key carries
			// it.
			if (!LicenseValidator.VerifySignature(_flags | GraphicsOptions.Twentieth, _signature, ref errors))
				return false;

			_flags |= GraphicsOptions.TwentySeventh;
			return true;
		}

		#endregion

		/// <summary>
		///		Creates a member-wise copy of this license.
		/// </summary>
		/// <returns>Cloned license object.</returns>
		internal SubscriptionLicense CloneLicense()
		{
			// MemberwiseClone is a shallow copy; the strings and flags are shared by value. The
			// static counters stay shared across all instances.
			return (SubscriptionLicense)MemberwiseClone();
		}

		/// <summary>
		///		Returns this license or a clone of it, marked or cleared depending on the check counter.
		/// </summary>
		/// <param name="clone">True to work on a clone.</param>
		/// <param name="mark">True to always mark the license.</param>
		/// <returns>The resolved license.</returns>
		internal SubscriptionLicense ResolveLicense(bool clone, bool mark)
		{
			SubscriptionLicense license;

			if (clone)
				license = CloneLicense();
			else
				license = this;

			// Unless mark is true, the license is marked only when TickCheckCounter says a check
			// is due; otherwise Eighteenth is cleared on the returned license.
			if (mark || TickCheckCounter())
			{
				license.MarkValidated();
				return license;
			}

			license._errorFlags &= ~RenderFlags.Eighteenth;
			return license;
		}

		/// <summary>
		///		Gets whether the license is restricted to design time.
		/// </summary>
		internal bool IsDesignTimeOnly()
		{
			return (_errorFlags & RenderFlags.Eighteenth) != 0;
		}

		/// <summary>
		///		Counts pending checks; only every fifth one is due.
		/// </summary>
		/// <returns>True, when a check is due; otherwise false.</returns>
		internal bool TickCheckCounter()
		{
			// With no pending check, every call is due. With a pending check, only every fifth
			// call is due, and that call ends the pending state. The static counter is not
			// synchronised.
			if (!_usagePending)
				return true;

			_usageCount++;

			if (_usageCount % 5 != 0)
				return false;

			_usagePending = false;
			return true;
		}

		internal void MarkValidated()
		{
			_flags |= GraphicsOptions.TwentySixth;
			_errorFlags |= RenderFlags.Eighteenth;
		}

		internal void ClearFlags()
		{
			_flags &= ~GraphicsOptions.TwentySixth;
			_errorFlags &= ~RenderFlags.Eighteenth;
		}

		internal RenderFlags GetLicenseState()
		{
			return _errorFlags;
		}

		internal void SetLicenseState(RenderFlags value)
		{
			_errorFlags = value;
		}

		internal GraphicsOptions GetLicenseFlags()
		{
			return _flags;
		}

		internal void SetLicenseFlags(GraphicsOptions value)
		{
			_flags = value;
		}

		internal static bool GetPendingCheck()
		{
			return _usagePending;
		}

		internal static void SetPendingCheck(bool value)
		{
			_usagePending = value;
		}

		internal bool IsUnlicensed()
		{
			return _errorFlags == 0;
		}

		internal void ClearLicenseKey()
		{
			_key = null;
		}

		/// <summary>
		///		Gets whether license is an expiring one.
		/// </summary>
		internal char GetExpiryType()
		{
			return _expires;
		}

		/// <summary>
		///		Gets the activation type of the component.
		/// </summary>
		internal char GetActivationType()
		{
			return _component;
		}

		internal bool IsActivated()
		{
			return _activated;
		}

		private void SetActivated(bool value)
		{
			_activated = value;
		}

		/// <summary>
		///		Gets whether this is an expiring subscription license.
		/// </summary>
		internal bool IsSubscription()
		{
			if (((ILicense)this).Expires)
				return _expires == 'S';

			return false;
		}

		/// <summary>
		///		Gets whether the license carries an expiration period.
		/// </summary>
		bool ILicense.Expires
		{
			get { return (_flags & GraphicsOptions.Third) != 0; }
		}

		/// <summary>
		///		Gets whether the subscription period is over.
		/// </summary>
		bool ILicense.Expired
		{
			get { return !IsWithinDays(_subscriptionDays); }
		}

		/// <summary>
		///		Gets the serial number of this key file.
		/// </summary>
		string ILicense.Serial
		{
			get { return GetSerial(); }
		}

		/// <summary>
		///		Gets optional message that is set to display extra information.
		/// </summary>
		string ILicense.Message
		{
			get { return _message; }
		}

		/// <summary>
		///		Gets the number of days remaining before the subscription does expire.
		/// </summary>
		int ILicense.DaysRemaining
		{
			get
			{
				// number of days remaining
				DateTime date = DateTime.UtcNow.Date;
				// This can be negative once the subscription has ended. Because both dates are
				// whole days, TotalDays is a whole number.
				DateTime expirationDate = _activationDate.AddDays(_subscriptionDays);
				TimeSpan diff = expirationDate - date;
				return (int)diff.TotalDays;
			}
		}

		/// <summary>
		///		Gets the date this license is considered activated (UTC).
		/// </summary>
		DateTime ILicense.ActivationDate
		{
			get { return _activationDate; }
		}

		/// <summary>
		///		Gets the subscription's extra value by the specified name.
		/// </summary>
		/// <param name="key">Name of the value to look for.</param>
		/// <returns>The value, or null when it is not present.</returns>
		public string GetExtraValue(string key)
		{
			// look for opening
			int index, end;

			// This is a plain substring search, so "caller=" also matches inside "xcaller=".
			// "caller" can likewise match the tail of "callerApp=" only if that text ends in
			// "caller=".
			index = (_extraValues != null) ? _extraValues.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}=", key)) : -1;
			if (index == -1)
				return null;

			// look for ending
			if ((end = _extraValues.IndexOf(';', index)) == -1)
				end = _extraValues.Length;

			// chop the name and the equal sign off this string
			index += (key.Length + 1);
			return _extraValues.Substring(index, end - index);
		}

		/// <summary>
		///		Gets a string that represents the serial number of this key file.
		/// </summary>
		internal string GetSerial()
		{
			return ComputeSerial(_serial, _serialSeed);
		}

		/// <summary>
		///		Appends a checksum of the specified value to it.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="seed">Seed number.</param>
		/// <returns>The value followed by twelve check characters.</returns>
		internal static string ComputeSerial(string value, int seed)
		{
			// Seeds over six digits are not cut down, and only their first six characters are
			// interleaved below. The hash multiplication wraps around in unchecked arithmetic.
			string seedText = seed.ToString(CultureInfo.InvariantCulture).PadLeft(6, '0');
			uint hash = (uint)(seed * 13 * 27 * 17);
			byte[] bytes = Encoding.ASCII.GetBytes(value);

			for (int index = 0; index < bytes.Length; index++)
			{
				if (bytes[index] != 0)
					hash *= bytes[index];
			}

			// The hash can have more than six digits; only its first six are used, taken in
			// reverse. For example, seed 12 and hash 987654321 append "14273645 0516" without the
			// space, that is twelve characters.
			string hashText = hash.ToString(CultureInfo.InvariantCulture).PadLeft(6, '0');
			StringBuilder buffer = new StringBuilder(value);

			// interleave seed digits with the hash digits in reverse order
			for (int digit = 0; digit < 6; digit++)
			{
				buffer.Append(seedText[digit]);
				buffer.Append(hashText[6 - digit - 1]);
			}

			return buffer.ToString();
		}

		/// <summary>
		///		Checks whether the license has been issued for the calling application.
		/// </summary>
		/// <param name="type">Type this lincense was granted for.</param>
		internal void CheckCaller(Type type)
		{
			string callAppName;

			// An application restriction takes precedence: when callerApp is set, caller is never
			// checked.
			if (!string.IsNullOrEmpty(_callerApp))
			{
				callAppName = LicenseHelper.GetPublicKeyTokenString(Assembly.GetEntryAssembly());

				if (_callerApp != callAppName)
					_errorFlags |= RenderFlags.Fourteenth;

				return;
			}

			if (string.IsNullOrEmpty(_caller))
				return;

			if (!LicenseHelper.IsCallerFromSameAssembly(type, _caller))
				_errorFlags |= RenderFlags.Fourteenth;
		}

		/// <summary>
		///		Gets whether this license information has been generated for a specific caller.
		/// </summary>
		internal bool HasCallerInfo()
		{
			if (string.IsNullOrEmpty(_callerApp))
				return !string.IsNullOrEmpty(_caller);

			return true;
		}

		/// <summary>
		///		Gets a status code for the license state.
		/// </summary>
		public int GetStatusCode()
		{
			if ((_errorFlags & RenderFlags.Seventeenth) != 0)
				return 1;

			if ((_errorFlags & RenderFlags.Second) != 0)
				return 2;

			return 3;
		}

		/// <summary>
		///		Shows the renewal reminder when the subscription is about to expire or has expired.
		/// </summary>
		internal void CheckReminder()
		{
			LocalDataStoreSlot slot;
			int interval;
			int daysRemaining;
			bool showReminder;
			RegistryKey key;
			object lastReminder;
			DateTime lastDate;
			double elapsed;

			if (!IsSubscription())
				return;

			// This named thread slot limits the reminder to once per thread, whether or not the
			// dialog was shown.
			slot = Thread.GetNamedDataSlot("SFX.SubscriptionExpired");

			if (Thread.GetData(slot) != null)
				return;

			interval = 0;
			daysRemaining = ((ILicense)this).DaysRemaining;

			if (((ILicense)this).Expired)
			{
				// After expiry the interval comes from the SUBNAG extra value, with one day as the
				// default. A SUBNAG of zero parses successfully and disables the reminder.
				if (!int.TryParse(GetExtraValue("SUBNAG"), out interval))
					interval = 1;
			}
			else if (daysRemaining <= 60)
			{
				// Reminders get more frequent as the end approaches: weekly from 60 days left,
				// every three days from 30, and daily from 7.
				if (daysRemaining <= 7)
					interval = 1;
				else if (daysRemaining <= 30)
					interval = 3;
				else
					interval = 7;
			}

			if (interval == 0)
				return;

			showReminder = true;
			key = Registry.CurrentUser.OpenSubKey(RegistryNode, true);

			if (key == null)
				key = Registry.CurrentUser.CreateSubKey(RegistryNode, RegistryKeyPermissionCheck.ReadWriteSubTree);

			lastReminder = key.GetValue("LastReminder");

			// The stored date is written and read in the current culture. A value that fails to
			// parse, or that lies in the future, lets the reminder show.
			if (lastReminder != null && DateTime.TryParse(lastReminder.ToString(), out lastDate))
			{
				elapsed = (DateTime.UtcNow.Date - lastDate).TotalDays;

				if (elapsed < interval && elapsed >= 0d)
					showReminder = false;
			}

			if (showReminder)
			{
				key.SetValue("LastReminder", DateTime.UtcNow.Date.ToString());
				ShowReminder(daysRemaining);
			}

			key.Close();
			Thread.SetData(slot, true);
		}

		#region Notice and restrictions

		/// <summary>
		///		Gets the notice painted on the chart: the message the key carries or, while the
		///		license holds errors, the text for its status code (null when there is none).
		/// </summary>
		internal string GetNotice()
		{
			if (_message != null)
				return _message;
			if (_errorFlags == 0)
				return null;
			string key = "RenderingErrorCode." + GetStatusCode().ToString(System.Globalization.CultureInfo.InvariantCulture);
			return LicenseHelper.BuildResourceName(null, key) ?? key;
		}

		/// <summary>
		///		Gets whether the notice is left out: a valid license without a message shows none.
		/// </summary>
		internal bool IsNoticeHidden(bool painting)
		{
			return _errorFlags == 0 && _message == null;
		}

		/// <summary>
		///		Gets whether chart error texts are left out: while the license holds errors its
		///		notice is kept instead.
		/// </summary>
		internal bool IsErrorHidden()
		{
			return _errorFlags != 0;
		}

		/// <summary>
		///		Gets the restrictions the license key carries.
		/// </summary>
		internal GraphicsOptions GetRestrictions()
		{
			return _flags;
		}

		/// <summary>
		///		Gets the license information when the license has something to tell (errors or a
		///		message); otherwise null.
		/// </summary>
		internal ILicense GetLicenseInfo()
		{
			if (_errorFlags == 0 && _message == null)
				return null;
			return this;
		}

		#endregion

		/// <summary>
		///		Shows the reminder dialog of the installed license manager.
		/// </summary>
		/// <param name="daysRemaining">Number of days remaining.</param>
		private void ShowReminder(int daysRemaining)
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "SysaVo\\License Manager\\SysaVo.LicenseManager.exe");
			// The licence manager is loaded by its fixed install path and called by reflection. A
			// missing file or type throws out of CheckReminder before the registry key is closed.
			Assembly manager = Assembly.LoadFile(path);
			Type uiType = manager.GetType("SysaVo.LicenseManager.SubscriptionDesignTimeUI");
			MethodInfo show = uiType.GetMethod("Show");

			show.Invoke(null, new object[] { daysRemaining, ((ILicense)this).Serial });
		}
	}
}
