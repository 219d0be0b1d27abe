using System.Net;

namespace Talberia
{
  public class NetworkUtil
  {
    /// <summary>
    /// Returns true if the host resolves to a loopback address or to any address of this machine;
    /// any resolution failure counts as not local.
    /// </summary>
    public static bool IsLocalIpAddress(string host)
    {
      try
      {
        IPAddress[] hostIPs = Dns.GetHostAddresses(host);
        IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

        // test if any host IP equals to any local IP or to localhost.
        foreach (IPAddress hostIP in hostIPs)
        {
          // is localhost
          if (IPAddress.IsLoopback(hostIP)) return true;

          foreach (IPAddress localIP in localIPs)
          {
            if (hostIP.Equals(localIP)) return true;
          }
        }
      }
      catch { }
      return false;
    }
  }
}
