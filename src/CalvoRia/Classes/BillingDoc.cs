namespace CalvoRia.Classes;

/// <summary>
/// One billing document among those a picking covers.
/// </summary>
public class BillingDoc
{
  public string BillingId { get; set; }

  public string BillingJournal { get; set; }

  public long BillingPiece { get; set; }
}
