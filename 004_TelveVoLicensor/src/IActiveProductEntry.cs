namespace TelveVo.Licensor
{
  /// <summary>
  /// A product whose active key has been set, as listed by <see cref="ILicensor.ActiveProducts" />.
  /// </summary>
  public interface IActiveProductEntry
  {
    string ProductName { get; }

    string ActiveKey { get; }
  }
}
