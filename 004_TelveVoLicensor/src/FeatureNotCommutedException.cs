/*
 * Exception derived directly from LicenseException, not from InvalidLicenseException, so a catch
 * of InvalidLicenseException misses it; its constructors only forward their arguments.
 */
using System;

using System.Runtime.Serialization;

namespace TelveVo.Licensor
{
  [Serializable]
  public class FeatureNotCommutedException : LicenseException
  {
    public FeatureNotCommutedException(string message)
        : base(message)
    {
    }

    public FeatureNotCommutedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected FeatureNotCommutedException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
  }
}
