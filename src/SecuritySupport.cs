#region File Information
/////////////////////////////////////////////////////////////////////
//
// Class:		SecuritySupport
//
// Description:	Class object that encapsulates security functionality
//				supported by standard user accounts on a Windows system.
//
/////////////////////////////////////////////////////////////////////
#endregion

#region Using Directives
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
#endregion

namespace ValidateAccount
{
	#region SecuritySupport Class
	/// <summary>
	/// SecuritySupport class object.
	/// </summary>
	public class SecuritySupport
	{

		#region Enums
		/// <summary>
		/// Values go straight to LogonUser as the logon type, so each must equal its Win32
		/// constant.
		/// </summary>
		public enum LogonType
		{
			LOGON32_LOGON_INTERACTIVE = 2,
			LOGON32_LOGON_NETWORK = 3,
			LOGON32_LOGON_BATCH = 4,
			LOGON32_LOGON_SERVICE = 5,
			LOGON32_LOGON_UNLOCK = 7,
			LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
			LOGON32_LOGON_NEW_CREDENTIALS = 9
		}

		/// <summary>
		/// Likewise passed unchanged to LogonUser as the logon provider.
		/// </summary>
		public enum LogonProvider
		{
			LOGON32_PROVIDER_DEFAULT = 0,
			LOGON32_PROVIDER_WINNT40 = 2,
			LOGON32_PROVIDER_WINNT50 = 3
		}
		#endregion

		#region Declarations
		#endregion

		#region Methods

		#region DLL Imports

		/// <summary>
		/// SetLastError keeps the Win32 error code after a false return, for
		/// Marshal.GetLastWin32Error.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, LogonType dwLogonType, LogonProvider dwLogonProvider, out IntPtr phToken);

		/// <summary>
		/// Releases the token handle that LogonUser returns.
		/// </summary>
		[DllImport("kernel32.dll")]
		static extern IntPtr CloseHandle(IntPtr handle);

		#endregion

		#region ValidateCredentials

		/// <summary>
		/// Validates username and password credentials.
		/// </summary>
		/// <param name="username">username used in validation</param>
		/// <param name="domain">domain used in validation</param>
		/// <param name="password">password used in validation</param>
		/// <returns>returns boolean indicating valid account</returns>
		public static bool ValidateCredentials(string username, string domain, string password)
		{
			// Defaults to a network logon, the same type MainForm uses for its base credential
			// check.
			return (ValidateCredentials(username, domain, password, LogonType.LOGON32_LOGON_NETWORK));
		}

		/// <summary>
		/// Validates username and password credentials.
		/// </summary>
		/// <param name="username">username used in validation</param>
		/// <param name="domain">domain used in validation</param>
		/// <param name="password">password used in validation</param>
		/// <param name="logonType">security logon type used during validation</param>
		/// <returns>returns boolean indicating valid account</returns>
		public static bool ValidateCredentials(string username, string domain, string password, LogonType logonType)
		{
			// Starting at Zero lets the finally block close only a token LogonUser actually
			// returned.
			IntPtr securityHandle = IntPtr.Zero;

			try
			{
				//validate username and password by logging on
				bool logonSuccessful = LogonUser(username, domain, password, logonType, LogonProvider.LOGON32_PROVIDER_DEFAULT, out securityHandle);
				// The token only proves the logon and is closed before the caller sees the result;
				// a rejected logon returns false rather than throwing.
				return (logonSuccessful);
			}
			catch (System.Exception ex)
			{
				//pass exception on up the stack
				throw;
			}
			finally
			{
				//close security handle
				if (securityHandle != IntPtr.Zero)
					CloseHandle(securityHandle);
			}

		}

		#endregion

		#region IsAdministrator

		/// <summary>
		/// Determines if the specified credentials are a member of the administrator group.
		/// </summary>
		/// <param name="username">username used in validation</param>
		/// <param name="domain">domain used in validation</param>
		/// <param name="password">password used in validation</param>
		/// <returns>returns boolean indicating account membership status</returns>
		public static bool IsAdministrator(string username, string domain, string password)
		{
			// Used only in the error message.
			string accountName = String.Format(@"{0}\{1}", domain, username);
			IntPtr securityHandle = IntPtr.Zero;

			try
			{
				//log on user
				bool logonSuccessful = LogonUser(username, domain, password, LogonType.LOGON32_LOGON_NETWORK, LogonProvider.LOGON32_PROVIDER_DEFAULT, out securityHandle);
				if ((!logonSuccessful))
				{
					// This repeats the logon; throwing here means false can only mean the logon
					// worked but the token lacks the Administrators role.
					throw new ArgumentException(String.Format(Resources.Validation.InvalidUsernamePasswordException, accountName));
				}

				//user login was successful, check administrator membership using valid login token
				using (WindowsIdentity windowsIdentity = new WindowsIdentity(securityHandle))
				{
					WindowsPrincipal windowsPrincipal = new WindowsPrincipal(windowsIdentity);
					// The identity is built while the token is still open and disposed of with its
					// own copy of the token; the finally block closes the original afterward.
					return (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator));
				}
			}
			catch (System.Exception ex)
			{
				//pass exception on up the stack
				throw;
			}
			finally
			{
				//close security handle
				if (securityHandle != IntPtr.Zero)
					CloseHandle(securityHandle);
			}
		}

		#endregion

		#endregion

	}
	#endregion

}
