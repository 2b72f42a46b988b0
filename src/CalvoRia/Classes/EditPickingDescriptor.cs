/*
 * Holds the settings for a picking edit: the billing document's id, journal, piece number and
 * type; a colour string for each pick state; and flags for asking the user, ignoring lot or place,
 * and auto-comparing. Both constructors only forward the page and an optional activity indicator
 * to the base class.
 */
using CalvoRia.Enums;
using Microsoft.Maui.Controls;

namespace CalvoRia.Classes;

public class EditPickingDescriptor: EditBaseDescriptor
{
  public TypeVAEnum BillingTypeVA { get; set; }

  public string BillingId { get; set; }

  public string BillingJournal { get; set; }

  public long BillingPiece { get; set; }

  public int BillingType { get; set; }

  public bool AskUser { get; set; }

  public string BillingTargetSequence { get; set; }

  public string ColorAllPick { get; set; }

  public string ColorNoPick { get; set; }

  public string ColorPartialPick { get; set; }

  public string ColorTooMuchPick { get; set; }

  public string ColorOtherPick { get; set; }

  public bool IgnoreLot { get; set; }

  public bool IgnoreMplace { get; set; }

  public bool AutoCompare { get; set; }

  /// <summary>
  /// Passes null to the base class, so this descriptor has no activity indicator.
  /// </summary>
  public EditPickingDescriptor(Page page)
    : base(page, null)
  {
  }

  public EditPickingDescriptor(Page page, ActivityIndicator activityIndicator)
    : base(page, activityIndicator)
  {
  }
}
