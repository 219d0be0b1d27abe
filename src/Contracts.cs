/*
 * Declares enums whose numbers match Win32 logon, network-resource and impersonation constants,
 * two read-only credential contracts, a settable context id and a stream callback type. None of
 * these types hold state; their numeric values are what must not change.
 */
namespace Talberia
{
    using System;

    public enum LogonProvider
    {
        Default = 0,
        WinNT35 = 1,
        WinNT40 = 2,
        WinNT50 = 3
    }

    /// <summary>
    /// Values are passed as the logon type argument of the Win32 LogonUser call, so they must
    /// keep these numbers.
    /// </summary>
    public enum LogonType
    {
        /// <summary>
        /// Only this logon type is declared; 9 is the Win32 value for using new outbound
        /// credentials while keeping the local identity.
        /// </summary>
        NewCredentials = 9
    }

    public interface IImpersonationContext
    {
        string Domain { get; }
        string Username { get; }
        string Password { get; }
    }

    public enum ResourceScope
    {
        Connected = 0x00000001,
        GlobalNetwork = 0x00000002,
        Remembered = 0x00000003,
        Recent = 0x00000004,
        Context = 0x00000005
    }

    public enum ResourceType
    {
        /// <summary>
        /// Any is zero, so it cannot be tested with a bitwise AND.
        /// </summary>
        Any = 0x00000000,
        Disk = 0x00000001,
        Print = 0x00000002,
        Reserved = 0x00000008
    }

    public enum ResourceUsage
    {
        Connectable = 0x00000001,
        Container = 0x00000002,
        NoLocalDevice = 0x00000004,
        Sibling = 0x00000008,
        Attached = 0x00000010,
        /// <summary>
        /// All combines bits to 0x13 (1 | 2 | 0x10), leaving out NoLocalDevice and Sibling.
        /// </summary>
        All = (Connectable | Container | Attached)
    }

    public interface IPrincipalContextId
    {
        Guid ContextId { get; set; }
    }

    public interface IAuthorizationAccess
    {
        bool Authenticate { get; }
        string SharedFolder { get; }
        string Domain { get; }
        string Username { get; }
        string Password { get; }
    }

    public delegate void StreamReaderDelegate(System.IO.Stream stream, long streamLength);

    public enum SecurityImpersonationLevel
    {
        Anonymous = 0x00000000,
        Identification = 0x00000001,
        Impersonation = 0x00000002,
        Delegation = 0x00000003
    }
}
