/*
 * Exception directly below LicenseException, a sibling of LicenseServerException rather than its
 * parent, so catching one does not catch the other; its constructors only forward their arguments.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class LicenseSystemException : LicenseException
  {
    public LicenseSystemException(string message)
        : base(message)
    {
    }

    public LicenseSystemException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected LicenseSystemException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
