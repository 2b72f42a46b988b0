/*
 * Declares the enums behind edit-control settings such as auto-save, picking behaviour, photo
 * source and VAT check mode. Several put _none or None first, so the default value 0 of those
 * types means no option chosen.
 */
namespace CalvoRia.Enums;


public enum ActionIfErrorDuringSaveEnum
{
      _none
    , DeleteAllLines
    , DeleteLastLine
}


public enum AutoSaveEnum
{
      _none
    , SaveAndClose
    , SaveNoClose
}


public enum CheckVatPortModeEnum
{
      OnlyCheck
    , OnlyShowInfo
    , FillData
}


public enum GroupWarningInInventoryEnum
{
      _none
    , AlwaysYes
    , AlwaysNo
}


public enum OutOfDocBehaviorEnum
{
      None
    , RejectItem
    , AskReasonOptional
    , AskReasonMandatory
}


public enum PhotoActionEnum
{
      Ask
    , ChooseExisting
    , TakePhoto
    , TouchPad
}


public enum PickingStateEnum
{
      /// <summary>
      /// Each Distinct member sits five places after its plain counterpart, e.g. NoPick is 2 and
      /// NoPickDistinct is 7, and AllPicked is 5 and AllPickedDistinct is 10; inserting a member
      /// breaks that spacing.
      /// </summary>
      None
    , All
    , NoPick
    , TooMuchPicked
    , PartialPick
    , AllPicked
    , AllDistinct
    , NoPickDistinct
    , TooMuchPickedDistinct
    , PartialPickDistinct
    , AllPickedDistinct
}


public enum SigEnum
{
      _none
    , CLI
    , FOU
    , STOCK
    , GEN
    , ANA
    , IMM
    , PROJ
    , DEST
    , EMB
    , TACT
    , XLEAD
    , YPREST
    , MPLACE
}


public enum TemporarySaveEnum
{
      SaveOnly
    , SaveAndClose
}


public enum TypeVAEnum
{
      V
    , A
}
