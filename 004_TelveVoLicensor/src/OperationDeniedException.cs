/*
 * Exception derived directly from LicenseException; the public constructors take a message and an
 * optional inner cause, and the protected one restores serialized instances.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class OperationDeniedException : LicenseException
  {
    public OperationDeniedException(string message)
        : base(message)
    {
    }

    public OperationDeniedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected OperationDeniedException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
