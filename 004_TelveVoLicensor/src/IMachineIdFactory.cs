namespace TelveVo.Licensor
{
  /// <summary>
  /// Creates, parses and generates machine IDs; Parse throws FormatException where TryParse returns
  /// false.
  /// </summary>
  public interface IMachineIdFactory
  {
    /// <summary>
    /// return true if is IsThisMachineImplemented 
    /// </summary>
    bool IsThisMachineImplemented { get; }

    /// <summary>
    /// this machine. Content supplier depends on implementation
    /// </summary>
    IMachineId ThisMachine { get; }

    /// <summary>
    /// Parse machine Id from string. 
    /// </summary>
    /// <param name="idString">Machhin Id string to be parsed.</param>
    /// <returns>Parsed machine id</returns>
    /// <exception cref="System.FormatException">If <paramref name="idString"/> is not valid machine ID</exception>
    IMachineId Parse(string idString);

    /// <summary>
    /// Try to parse machine ID from string.
    /// </summary>
    /// <param name="idString">Machine Id string to be parsed.</param>
    /// <param name="dest">Destination.</param>
    ///<returns> true if valid  </returns>
    bool TryParse(string idString, out IMachineId dest);

    /// <summary>
    /// Generate new machine ID. Note that generating ID from existing data (i.e. hardware) may be
    /// implementation dependent and may not work everywhere.
    /// </summary>
    /// <param name="hostName">Host name.</param>
    /// <param name="data">Source data.</param>
    /// <returns>Generated machine id.</returns>
    IMachineId Generate(string hostName, byte[] data);
  }
}
