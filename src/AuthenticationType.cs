#region File Information
/////////////////////////////////////////////////////////////////////
//
// Enums:		Enums
//
// Description:	Enumerated types.
//
/////////////////////////////////////////////////////////////////////
#endregion

#region Using Directives
using System.ComponentModel;
#endregion

namespace ValidateAccount
{
	#region AuthenticationType Enumeration
	/// <summary>
	/// Picked by the fourth command-line argument, which is matched to these names
	/// case-insensitively.
	/// </summary>
	public enum AuthenticationType
	{
		/// <summary>
		/// A Service account fails unless it is an administrator, and it is also tested for service
		/// logon.
		/// </summary>
		Service,
		/// <summary>
		/// A Web account that is an administrator still passes, but gets a warning line.
		/// </summary>
		Web
	}
	#endregion

}
