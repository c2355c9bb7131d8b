/*
 * Runs the ValidateAccount program end to end and also calls SecuritySupport directly. Each
 * program test goes through Run, which starts the executable with user, domain, password and check
 * type and reads back the message box text, caption and icon from the trace output. The text is
 * compared with strings built by Text and Lines from the program's own resources. A temporary
 * accounts file, named by the ADVAPI32_ACCOUNTS environment variable, supplies the logons for both
 * the child processes and the direct calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ValidateAccount.Tests
{
	/// <summary>
	/// Each job through the program as it is started (Mono under Xvfb, DISPLAY set), reading the
	/// message box it shows from Mono's trace; the logon comes from the stand-in in stubs/.
	/// </summary>
	public class ValidateAccountTests
	{
		#region Declarations
		/// <summary>
		/// These match the MessageBoxIcon values: 64 for a plain success and 48 for every rejection
		/// or warning.
		/// </summary>
		private const int Asterisk = 64;
		private const int Warning = 48;
		/// <summary>
		/// The tests expect SYSTEM to be an administrator allowed a service logon, NETWORK SERVICE
		/// to be an administrator refused one, and LOCAL SERVICE not to be an administrator, so
		/// editing a line changes those outcomes.
		/// </summary>
		private const string Accounts =
			"NT AUTHORITY:SYSTEM:secret:0:3,5\n" +
			"NT AUTHORITY:NETWORK SERVICE:secret:0:3\n" +
			"NT AUTHORITY:LOCAL SERVICE:secret:65534:3,5\n";
		private static readonly ResourceManager Validation = new ResourceManager("ValidateAccount.Resources.Validation", typeof(SecuritySupport).Assembly);
		private static readonly string AccountsPath = WriteAccounts();
		/// <summary>
		/// Groups are the message text, the caption and the icon; Singleline and lazy groups let a
		/// multi-line message match, and the literal 0 is the OK buttons argument.
		/// </summary>
		private static readonly Regex MessageBoxShow = new Regex(@"MessageBox:Show \(.*?\)\(\[STRING:0x[0-9a-f]+:(.*?)\], \[STRING:0x[0-9a-f]+:(.*?)\], 0, (\d+)\)", RegexOptions.Singleline);
		#endregion

		#region Tests

		[Fact]
		public void ServiceCheckReportsServiceRightAndAdministratorMembership()
		{
			Assert.Equal(Lines("UsernamePasswordValid", "AccountLogonAsServiceValid", "AccountAdministratorValid"), Run("SYSTEM", "NT AUTHORITY", "secret", "service").Item1);
			// The check type is parsed case-insensitively, so "Service" works like "service".
			Assert.Equal(Lines("UsernamePasswordValid", "AccountLogonAsServiceRequired", "AccountAdministratorValid"), Run("NETWORK SERVICE", "NT AUTHORITY", "secret", "Service").Item1);
			Tuple<string, int> notAdministrator = Run("LOCAL SERVICE", "NT AUTHORITY", "secret", "service");
			// A non-administrator gets only this message, with no success lines before it.
			Assert.Equal(Text("AccountAdministratorInvalid", @"NT AUTHORITY\LOCAL SERVICE"), notAdministrator.Item1);
			Assert.Equal(Warning, notAdministrator.Item2);
		}

		[Fact]
		public void WebCheckWarnsOnlyForAdministrators()
		{
			Tuple<string, int> plain = Run("LOCAL SERVICE", "NT AUTHORITY", "secret", "web");
			Assert.Equal(Lines("UsernamePasswordValid"), plain.Item1);
			Assert.Equal(Asterisk, plain.Item2);
			Assert.Equal(Lines("UsernamePasswordValid", "WebAccountAdministratorWarning"), Run("SYSTEM", "NT AUTHORITY", "secret", "web").Item1);
		}

		[Fact]
		public void RejectionsAreToldInWarningBoxes()
		{
			Assert.Equal(Tuple.Create(Text("CommandLineParameterCountException", 3), Warning), Run("SYSTEM", "NT AUTHORITY"));
			// The expected text is taken from Enum.Parse itself, so it follows the runtime's
			// wording.
			string unknownType = Assert.Throws<ArgumentException>(() => Enum.Parse(typeof(AuthenticationType), "desktop", true)).Message;
			Assert.Equal(Tuple.Create(unknownType, Warning), Run("SYSTEM", "NT AUTHORITY", "secret", "desktop"));
			Tuple<string, int> unknownAccount = Run("bob", "CONTOSO", "secret", "web");
			// Only the start is compared because more text follows the formatted message.
			Assert.StartsWith(Text("InvalidUsernameException", @"CONTOSO\bob", ""), unknownAccount.Item1);
			Assert.Equal(Warning, unknownAccount.Item2);
			Assert.Equal(Tuple.Create(Text("InvalidUsernamePasswordException", @"NT AUTHORITY\SYSTEM"), Warning), Run("SYSTEM", "NT AUTHORITY", "wrong", "service"));
		}

		[Fact]
		public void SecuritySupportValidatesCredentialsAndAdministrators()
		{
			// Setting the variable in this process makes the direct calls read the same accounts
			// as the child processes.
			Environment.SetEnvironmentVariable("ADVAPI32_ACCOUNTS", AccountsPath);
			Assert.True(SecuritySupport.ValidateCredentials("NETWORK SERVICE", "NT AUTHORITY", "secret"));
			Assert.True(SecuritySupport.ValidateCredentials("SYSTEM", "NT AUTHORITY", "secret", SecuritySupport.LogonType.LOGON32_LOGON_SERVICE));
			Assert.False(SecuritySupport.ValidateCredentials("NETWORK SERVICE", "NT AUTHORITY", "secret", SecuritySupport.LogonType.LOGON32_LOGON_SERVICE));
			// Passwords are compared case-sensitively.
			Assert.False(SecuritySupport.ValidateCredentials("SYSTEM", "NT AUTHORITY", "Secret"));
			Assert.True(SecuritySupport.IsAdministrator("SYSTEM", "NT AUTHORITY", "secret"));
			Assert.False(SecuritySupport.IsAdministrator("LOCAL SERVICE", "NT AUTHORITY", "secret"));
			// A wrong password throws here rather than returning false.
			ArgumentException wrongPassword = Assert.Throws<ArgumentException>(() => SecuritySupport.IsAdministrator("SYSTEM", "NT AUTHORITY", "wrong"));
			Assert.Equal(Text("InvalidUsernamePasswordException", @"NT AUTHORITY\SYSTEM"), wrongPassword.Message);
		}

		#endregion

		#region Methods

		private static string Text(string name, params object[] args)
		{
			return String.Format(Validation.GetString(name), args);
		}

		private static string Lines(params string[] names)
		{
			StringBuilder lines = new StringBuilder();
			foreach (string name in names)
				lines.AppendLine(Text(name));
			return lines.ToString();
		}

		private static string WriteAccounts()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, Accounts);
			return path;
		}

		/// <summary>
		/// Starts the program with these arguments and returns the text and icon of the message
		/// box it shows, checking its caption; the process is ended once the box is up.
		/// </summary>
		private static Tuple<string, int> Run(params string[] args)
		{
			// Every argument is quoted so names with spaces such as "NETWORK SERVICE" stay one
			// argument.
			ProcessStartInfo startInfo = new ProcessStartInfo("mono", "--trace=M:System.Windows.Forms.MessageBox:Show \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValidateAccount.exe") + "\" \"" + String.Join("\" \"", args) + "\"");
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.EnvironmentVariables["ADVAPI32_ACCOUNTS"] = AccountsPath;
			using (Process process = Process.Start(startInfo))
			{
				try
				{
					// Reading on a task bounds the wait, since the modal box keeps the process
					// running.
					Task<Match> shown = Task.Run(() =>
					{
						StringBuilder output = new StringBuilder();
						Match match = Match.Empty;
						string line;
						while (!match.Success && (line = process.StandardOutput.ReadLine()) != null)
							match = MessageBoxShow.Match(output.AppendLine(line).ToString());
						return match;
					});
					// This fails if 60 seconds pass or output ends without a match.
					Assert.True(shown.Wait(TimeSpan.FromSeconds(60)) && shown.Result.Success, "no message box was shown");
					Assert.Equal(Text("ApplicationTitleSummary", typeof(SecuritySupport).Assembly.GetName().Version), shown.Result.Groups[2].Value);
					return Tuple.Create(shown.Result.Groups[1].Value, int.Parse(shown.Result.Groups[3].Value));
				}
				finally
				{
					// Killing in finally ends the process whether the assertions pass or fail.
					if (!process.HasExited)
						process.Kill();
				}
			}
		}

		#endregion
	}
}
