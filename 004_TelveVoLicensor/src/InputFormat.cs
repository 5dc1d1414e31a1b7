namespace TelveVo.Licensor
{
  /// <summary>
  /// Format of an activation code that is hashed.
  /// </summary>
  public enum InputFormat
  {
    /// <summary>
    /// Activation code format is set of signed vectors.
    /// </summary>
    Vector,

    /// <summary>
    /// Acticiation code format is moddified binary surface.
    /// </summary>
    Surface
  }
}
