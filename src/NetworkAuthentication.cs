/*
 * Runs an action either directly or inside an ImpersonationContext built from an
 * AuthorizationAccess, depending on its Authenticate flag.
 */
using System;
namespace Talberia
{
  /// <summary>
  /// Conceder a impersonalização de login em processos.
  /// </summary>
  public static class NetworkAuthentication
  {
    public static void RunAuthenticated(AuthorizationAccess access, Action action)
    {
      if (!access.Authenticate)
      {
        action.Invoke();
        return;
      }

      ImpersonationContext impersonationContext = null;

      try
      {
        impersonationContext = new ImpersonationContext(access.Domain, access.Username, access.Password, access.LogonType, access.LogonProvider);
        impersonationContext.Enter();

        action();
      }
      finally
      {
        // Leave runs even when Enter or the action throws; if the constructor failed, there is no
        // context to leave.
        if (impersonationContext != null)
        {
          impersonationContext.Leave();
        }
      }
    }
  }
}
