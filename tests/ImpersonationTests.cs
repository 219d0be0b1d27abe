/*
 * Covers NetworkAuthentication.RunAuthenticated and ImpersonationContext. The action runs under
 * the logon or with no logon at all, and its exceptions pass through. A refused logon or missing
 * credentials raise before the action runs. Equality compares credentials with case sensitivity,
 * ToString leaves out the password, and Enter, Leave and Dispose may be repeated.
 */
using System;
using System.ComponentModel;
using Xunit;

namespace Talberia.Tests
{
  public class ImpersonationTests
  {
    private static AuthorizationAccess Access(string username = "usuario", string password = "senha")
    {
      return new AuthorizationAccess { Domain = "CORP", Username = username, Password = password, Authenticate = true };
    }

    [Fact]
    public void RunsTheActionUnderTheLogonAndPassesItsException()
    {
      var ran = false;
      NetworkAuthentication.RunAuthenticated(Access(), () => ran = true);
      Assert.True(ran);

      // An exception thrown by the action reaches the caller with its own type.
      Assert.Throws<InvalidOperationException>(() => NetworkAuthentication.RunAuthenticated(Access(), () => throw new InvalidOperationException()));
    }

    [Fact]
    public void WithoutAuthenticateTheActionRunsWithNoLogon()
    {
      var ran = false;
      // A default AuthorizationAccess carries no credentials, yet the action still runs.
      NetworkAuthentication.RunAuthenticated(new AuthorizationAccess(), () => ran = true);
      Assert.True(ran);
    }

    [Fact]
    public void RefusedLogonAndMissingCredentialsRaiseBeforeTheAction()
    {
      var refused = Access();
      refused.LogonType = (LogonType)2;
      // The action would throw a plain Exception if reached, so getting Win32Exception proves the
      // refused logon stopped it first.
      Assert.Throws<Win32Exception>(() => NetworkAuthentication.RunAuthenticated(refused, () => throw new Exception("executou")));

      // An empty username counts as missing and is reported under the parameter name username.
      Assert.Equal("username", Assert.Throws<ArgumentNullException>(() => NetworkAuthentication.RunAuthenticated(Access(username: ""), () => { })).ParamName);
      Assert.Equal("password", Assert.Throws<ArgumentNullException>(() => new ImpersonationContext("CORP", "usuario", null)).ParamName);
    }

    [Fact]
    public void EqualsComparesCredentialsCaseSensitively()
    {
      var context = new ImpersonationContext("CORP", "usuario", "senha");

      Assert.True(context.Equals(new ImpersonationContext("CORP", "usuario", "senha")));
      Assert.False(context.Equals(new ImpersonationContext("corp", "usuario", "senha")));
      Assert.False(context.Equals(new ImpersonationContext("CORP", "usuario", "Senha")));
      Assert.False(context.Equals(Access()));
      Assert.False(context.Equals(null));
      // An empty domain is stored as a dot.
      Assert.Equal(".", new ImpersonationContext("", "usuario", "senha").Domain);
    }

    [Fact]
    public void ToStringLeavesThePasswordOut()
    {
      Assert.DoesNotContain("senha", Access().ToString());
    }

    [Fact]
    public void EnterTwiceLeaveOnceAndDisposeTwice()
    {
      var context = new ImpersonationContext(null, "usuario", "senha");

      context.Enter();
      var entered = context.Context;
      // A second Enter keeps the same Context, and one Leave is enough to clear it.
      context.Enter();
      Assert.Same(entered, context.Context);
      context.Leave();
      Assert.Null(context.Context);

      context.Enter();
      context.Dispose();
      Assert.Null(context.Context);
      // Dispose after Dispose must not throw.
      context.Dispose();
    }
  }
}
