using System;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;

namespace ValidateAccount
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public partial class MainForm : Form
	{
		#region Constructor
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Declarations
		#endregion

		#region Events

		/// <summary>
		/// Validation runs as soon as the form loads and always ends the application, so the form
		/// never takes input.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			ValidateAccount();
		}

		#endregion

		#region Properties

		public string ApplicationTitle
		{
			get
			{
				// The executing assembly's version fills the title format used by every message
				// box.
				return String.Format(Resources.Validation.ApplicationTitleSummary, Assembly.GetExecutingAssembly().GetName().Version);
			}
		}

		#endregion

		#region Methods

		private void ValidateAccount()
		{
			// Every failure is raised as an exception and shown with a warning icon; the finally
			// block exits either way.
			try
			{
				//verify command line parameters
				if ((Environment.GetCommandLineArgs().Length != 5))
				{
					// Element zero is the executable path, so five means exactly four arguments:
					// username, domain, password and type.
					throw new ArgumentException(String.Format(Resources.Validation.CommandLineParameterCountException, Environment.GetCommandLineArgs().Length));
				}

				//pull username and password from command line
				string username = Environment.GetCommandLineArgs()[1];
				string domain = Environment.GetCommandLineArgs()[2];
				string password = Environment.GetCommandLineArgs()[3];
				string authenticationType = Environment.GetCommandLineArgs()[4];

				//build account name from username/domain
				string accountName = String.Format("{0}\\{1}", domain, username);
				// Parsing ignores case; a name outside AuthenticationType throws before any
				// account lookup.
				AuthenticationType authType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), authenticationType, true);

				//verify the username, with domain-qualification, exists before proceeding
				ValidateAccountExists(accountName);

				//validate username and password by logging on
				if ((!SecuritySupport.ValidateCredentials(username, domain, password, SecuritySupport.LogonType.LOGON32_LOGON_NETWORK)))
				{
					// The existence check runs first so an unknown name gets its own message
					// instead of this one.
					throw new ArgumentException(String.Format(Resources.Validation.InvalidUsernamePasswordException, accountName));
				}

				//account had valid credentials, check administrator membership
				bool administratorMembership = SecuritySupport.IsAdministrator(username, domain, password);
				StringBuilder validationMessage = new StringBuilder();
				validationMessage.AppendLine(Resources.Validation.UsernamePasswordValid);

				//check for administrator rights on web account types
				if ((authType == AuthenticationType.Web) & (administratorMembership))
				{
					//post administrator warning for web accounts
					validationMessage.AppendLine(Resources.Validation.WebAccountAdministratorWarning);
				}

				//process membership requirement for service accounts
				if ((authType == AuthenticationType.Service))
				{
					//check if the username can logon as a service
					if ((SecuritySupport.ValidateCredentials(username, domain, password, SecuritySupport.LogonType.LOGON32_LOGON_SERVICE)))
					{
						// A missing service logon right only adds a line; it does not fail the
						// check.
						validationMessage.AppendLine(Resources.Validation.AccountLogonAsServiceValid);
					}
					else
					{
						validationMessage.AppendLine(Resources.Validation.AccountLogonAsServiceRequired);
					}

					//verify that the supplied username is a member of the administrator role
					if (!administratorMembership)
					{
						// Throwing here discards the lines already built; only this message is
						// shown.
						throw new ArgumentException(String.Format(Resources.Validation.AccountAdministratorInvalid, accountName));
					}

					//post administrator member valid entry
					validationMessage.AppendLine(Resources.Validation.AccountAdministratorValid);
				}

				//show success to the user
				MessageBox.Show(validationMessage.ToString(), ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch (Exception ex)
			{
				//show error to the user
				MessageBox.Show(ex.Message, ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				//exit the application
				System.Windows.Forms.Application.Exit();
			}
		}

		private void ValidateAccountExists(string accountName)
		{
			try
			{
				//look up the username in the user store
				NTAccount ntAccount = new NTAccount(accountName);
				// Translate throws when the name cannot be mapped; the SID is unused, only the
				// lookup's success matters.
				ntAccount.Translate(typeof(SecurityIdentifier));
			}
			catch (Exception ex)
			{
				throw new ArgumentException(String.Format(Resources.Validation.InvalidUsernameException, accountName, ex.Message), ex);
			}
		}

		#endregion

	}
}
