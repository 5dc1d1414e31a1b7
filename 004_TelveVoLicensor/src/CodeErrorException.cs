/*
 * Exception derived directly from LicenseException; every constructor only forwards its arguments
 * to the base.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class CodeErrorException : LicenseException
  {
    public CodeErrorException(string message)
        : base(message)
    {
    }

    public CodeErrorException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Rebuilds the exception from serialized data.
    /// </summary>
    protected CodeErrorException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
