/*
 * Mutable struct grouping a handle, a feature name and version, and an exception.
 */
using System;

namespace TelveVo.Licensor
{
  public struct DelinquentHandle
  {
    public uint Handle;

    public string FeatureName;

    public string FeatureVersion;

    public Exception UpdateError;
  }
}
