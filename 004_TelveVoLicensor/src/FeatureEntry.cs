/*
 * Value type naming a feature by name and version, with an optional license hash.
 */
namespace TelveVo.Licensor
{
  public struct FeatureEntry
  {
    public string Name;
    public string Version;
    public string LicenseHash;

    public FeatureEntry(string name, string version)
    {
      this.Name = name;
      this.Version = version;
      // Struct constructors must assign every field, so the hash is set to null explicitly.
      this.LicenseHash = null;
    }

    public FeatureEntry(string name, string version, string licenseHash)
    {
      this.Name = name;
      this.Version = version;
      this.LicenseHash = licenseHash;
    }
  }
}
