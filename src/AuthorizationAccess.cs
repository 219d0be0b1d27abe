/*
 * Holds a remote host, domain, user name, password and logon options. NetworkAuthentication
 * impersonates with all of these except the host, and only when Authenticate is true.
 */
namespace Talberia
{
  public class AuthorizationAccess : IImpersonationContext
  {
    public string RemoteHost { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;

    public LogonType LogonType { get; set; } = LogonType.NewCredentials;
    public LogonProvider LogonProvider { get; set; } = LogonProvider.WinNT50;

    public bool Authenticate { get; set; }

    public override string ToString()
    {
      // The password is left out, so the text is safe to log.
      return Username + "@" + RemoteHost + "." + Domain;
    }
  }
}
