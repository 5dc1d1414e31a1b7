/*
 * Base exception of the licensor; the other exception classes here derive from it, either directly
 * or through InvalidLicenseException.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class LicenseException : Exception
  {
    public LicenseException(string message)
        : base(message)
    {
    }

    public LicenseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Deserialization constructor for the Serializable pattern.
    /// </summary>
    protected LicenseException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
