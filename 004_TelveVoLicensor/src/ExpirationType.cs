namespace TelveVo.Licensor
{
  /// <summary>
  /// Expiration rule for a client license; Perpetual is zero and so is the default value.
  /// </summary>
  public enum ExpirationType
  {
    /// <summary>
    /// Client license never expires.
    /// </summary>
    Perpetual = 0,

    /// <summary>
    /// Client license expires at end date.
    /// </summary>
    EndDate,

    /// <summary>
    /// Client license will expire X days to the day of first use (dd.mm.yyyy).
    /// </summary>
    EvaluationPeriod,

    // The names the licensor and the server module use for the same rules.
    NoExpiration = Perpetual,
    Date = EndDate,
    Trial = EvaluationPeriod,
  }
}
