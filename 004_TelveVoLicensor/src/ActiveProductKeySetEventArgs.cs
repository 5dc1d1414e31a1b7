/*
 * Carries a product name and its active key, both set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace TelveVo.Licensor
{
  public class ActiveProductKeySetEventArgs : EventArgs
  {
    public string ProductName { get; private set; }

    public string ActiveKey { get; private set; }

    public ActiveProductKeySetEventArgs(string productName, string activeKey)
    {
      ProductName = productName;

      ActiveKey = activeKey;
    }
  }
}
