/*
 * Exception under InvalidLicenseException and so under LicenseException; it carries only a message
 * and an optional inner exception, and the protected constructor restores it from serialized data.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class EvaluationLicenseExhaustedException : InvalidLicenseException
  {
    public EvaluationLicenseExhaustedException(string message)
        : base(message)
    {
    }

    public EvaluationLicenseExhaustedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected EvaluationLicenseExhaustedException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
