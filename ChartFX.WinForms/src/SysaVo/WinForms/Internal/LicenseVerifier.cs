/*
 * Checks an RSA signature over the SHA-1 hash of a Base64 message against an XML public key, and
 * reports the stage that failed through the RenderFlags ref argument. VerifySignature decodes both
 * inputs, takes a named system mutex, runs VerifySignatureInternal and releases the mutex. The
 * internal step builds a SHA-1 provider and an RSA provider restored from the key through
 * CreateService, verifies the hash, then clears both providers. The container name is shared
 * static state, used both as the CSP key container and as the mutex name. Most failures are traced
 * through TraceManager and turned into a false result rather than thrown.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Resources;
using System.Threading;
using System.Security.Cryptography;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// License validation routines.
	/// </summary>
	internal static class LicenseVerifier
	{
		#region [Static private] containerName
		//--------
		private static string containerName = null;
		/// <summary>
		/// Container name for persist in CSP.
		/// </summary>
		public static string GetKeyContainerName()
		{
			// Computed once and cached. For an assembly named Foo the name is "License.Foo".
			if (containerName == null)
			{
				containerName = "License." + Assembly.GetExecutingAssembly().GetName().Name;
			}
			return containerName;
		}
		/// <summary>
		/// Sets the container name for persist in CSP.
		/// </summary>
		public static void SetKeyContainerName(string value)
		{
			// Passing null makes the next GetKeyContainerName rebuild the default. The new name
			// changes both the CSP container and the mutex that later calls lock.
			containerName = value;
		}
		#endregion

		//--------
		private static bool useMachineContainer;

		#region CreateService
		//--------
		private static RSACryptoServiceProvider CreateService()
		{
			// Up to three attempts: the configured key store, then the other store, then a
			// provider with no container parameters.
			CspParameters csp = new CspParameters();
			csp.KeyContainerName = GetKeyContainerName();

			// Attempt to specifying CspProvider Mode 
			CspProviderFlags flags = CspProviderFlags.NoPrompt;
			// useMachineContainer is set only in the static constructor, to false, so the user key
			// store is tried first.
			csp.Flags = useMachineContainer ?
				CspProviderFlags.UseMachineKeyStore | flags : flags;
			RSACryptoServiceProvider rsa;
			try
			{
				rsa = new RSACryptoServiceProvider(csp);
			}
			catch
			{
				try
				{
					// Retry with the other key store
					csp.Flags = useMachineContainer ?
						flags : CspProviderFlags.UseMachineKeyStore | flags;
					rsa = new RSACryptoServiceProvider(csp);
				}
				catch
				{
					rsa = new RSACryptoServiceProvider();
				}
			}
			// Keeps the public key imported later from being stored in the named container. A
			// provider that rejects the setting is still returned.
			try
			{
				// Make sure we do NOT persist in use container!
				rsa.PersistKeyInCsp = false;
			}
			catch {}
			return rsa;
		}
		#endregion

		#region RestoreFromPublicKey
		/// <summary>
		/// The caller owns the returned provider and must Clear it. A malformed XML key throws
		/// here, and VerifySignatureInternal records that as Eighth.
		/// </summary>
		private static RSACryptoServiceProvider RestoreFromPublicKey(string publicKeyInXml)
		{
			RSACryptoServiceProvider rsa = CreateService();
			rsa.FromXmlString(publicKeyInXml);
			return rsa;
		}
		#endregion

		#region VerifySignature
		//--------
		/// <summary>
		/// Verify signature
		/// </summary>
		public static bool VerifySignature(string publicKey, string message, string signature, ref RenderFlags error)
		{
			// Convert Message from Base64 string to bytes
			// Convert Signature from Base64 string to bytes
			byte[] messageBytes;
			byte[] signatureBytes;
			// A decode failure of either string returns false with Sixth before any mutex is
			// taken.
			try
			{
				messageBytes = Convert.FromBase64String(message);
				signatureBytes = Convert.FromBase64String(signature);
			}
			catch
			{
				error = RenderFlags.Sixth;
				return false;
			}

			// Verify key and signature
			Mutex rsaMutex = null;
			try
			{
				// If the mutex cannot be created, rsaMutex stays null, so verification runs
				// without the lock and ReleaseRsaMutex skips it.
				rsaMutex = GrabRsaMutex();
			}
			catch (Exception ex)
			{
				TraceException(TraceEventType.Warning, ex, "Cannot create RSA mutext");
			}

			// check license signature
			bool result = VerifySignatureInternal(publicKey, messageBytes, signatureBytes, ref error);
			ReleaseRsaMutex(rsaMutex);
			return result;
		}
		//--------
		/// <summary>
		/// VerifySignature
		/// </summary>
		private static bool VerifySignatureInternal(string publicKey, byte[] messageBytes, byte[] signatureBytes, ref RenderFlags error)
		{
			SHA1CryptoServiceProvider sha1;
			try
			{
				sha1 = new SHA1CryptoServiceProvider();
			}
			catch(Exception ex)
			{
				error = RenderFlags.Seventh;
				TraceException(TraceEventType.Error, ex, "Cannot create SH1 provider");
				return false;
			}

			// Initialize RSA
			RSACryptoServiceProvider rsa = null;
			try
			{
				rsa = RestoreFromPublicKey(publicKey);
			}
			catch(Exception ex)
			{
				// Execution continues: rsa stays null, verification is skipped, retVal stays false
				// and sha1 is still cleared.
				error = RenderFlags.Eighth;
				TraceException(TraceEventType.Error, ex, "Cannot create RSA provider");
			}

			bool retVal = false;
			if (rsa != null)
			{
				// Verify license signature
				try
				{
					byte[] hashOfMessageBytes = sha1.ComputeHash(messageBytes);
					// A mismatch gives Option10 and an exception gives Ninth. In both cases the
					// finally block clears the RSA provider.
					if (rsa.VerifyHash(hashOfMessageBytes, null, signatureBytes))
					{
						retVal = true;
					}
					else
					{
						error = RenderFlags.Option10;
					}
				}
				catch(Exception ex)
				{
					TraceException(TraceEventType.Error, ex, " Cannot verify hash");
					error = RenderFlags.Ninth;
				}
				finally
				{
					try
					{
						rsa.Clear();
					}
					catch(Exception ex)
					{
						TraceException(TraceEventType.Error, ex, "Cannot clear RSA provider");
					}
				}
			}

			// Free resources.
			try
			{
				sha1.Clear();
			}
			catch(Exception ex)
			{
				TraceException(TraceEventType.Error, ex, "Cannot clear SHA provider");
			}
			return retVal;
		}
		#endregion

		#region GrabRsaMutex
		private static Mutex GrabRsaMutex()
		{
			// The mutex is created unowned and named after the key container, so verifications
			// using the same container name wait for each other. A failed wait is only traced, and
			// the mutex is returned anyway.
			Mutex rsaMutex = new Mutex(false, GetKeyContainerName());
			try
			{
				rsaMutex.WaitOne();
			}
			catch (Exception ex)
			{
				TraceException(TraceEventType.Warning, ex, "Cannot wait on RSA mutext");
			}

			return rsaMutex;
		}
		#endregion

		#region ReleaseRsaMutex
		private static void ReleaseRsaMutex(Mutex rsaMutex)
		{
			if (rsaMutex != null)
			{
				try
				{
					// ReleaseMutex throws when this thread does not own the mutex. Close is then
					// skipped and the error is traced.
					rsaMutex.ReleaseMutex();
					rsaMutex.Close();
				}
				catch (Exception ex)
				{
					TraceException(TraceEventType.Error, ex, "Cannot release RSA mutext");
				}
			}
		}
		#endregion

		#region TraceException
		//-------------------
		private static void TraceException(TraceEventType traceEventType, Exception ex, string msg)
		{
			// The prefix marks every message from this class in the trace output.
			TraceManager.TraceEvent(traceEventType, ex,
				"License verification. " + msg);
		}
		#endregion

		#region Static Constructor
		//--------
		static LicenseVerifier()
		{
			useMachineContainer = false;
		}
		#endregion
	}
}
