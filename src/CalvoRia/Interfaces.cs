/*
 * Declares the contracts of the edit controls on top of .NET MAUI view interfaces such as IButton,
 * IEntry, IPicker, ISwitch, ILabel and IGridLayout. IEditControl is the common base for controls
 * that carry a value (Source, Value, focus handling, PageCreated), and IEditControlWithResetValue
 * adds ResetValue. Button contracts mostly extend IButton alone and only add settings. Many
 * settings are plain strings (TargetSource, ReqSql, SourceNextFocus and similar), and several use
 * the enums of CalvoRia.Enums. IDataTableContainer and IArtLiensDescriptor describe data rather
 * than controls.
 */
using System;
using System.Data;

using Microsoft.Maui;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;

using CalvoRia.Enums;


namespace CalvoRia;


public interface EditTransformButton : IButton
{
    int[] TargetTransf { get; set; }
    string TagString { get; set; }
}


public interface IArtLiensDescriptor
{
    string dl_id_parent { get; }
    string id_lien { get; }
    decimal q { get; }
    bool pr { get; }
    int niveau { get; }
}


/// <summary>
/// Pairs a DataTable with a bindable RefreshableObservableCollection of its rows and an IsModified
/// flag, and offers row changes as methods (clear, remove by index or by row, add, new) next to a
/// Refresh call.
/// </summary>
public interface IDataTableContainer
{
    DataTable DataTable { get; }
    ZalvoVex.PlatformMaui.RefreshableObservableCollection<DataRow> Rows { get; }
    bool IsModified { get; }
    void ClearAllRows();
    void RemoveRowAt(int index);
    void AddRow(DataRow row);
    void RemoveRow(DataRow row);
    DataRow NewRow();
    void Refresh();
}


/// <summary>
/// AutoSave, GroupWarningInInventory and ActionIfErrorDuringSave use enum types whose first member
/// _none is 0, so the default value of each of these types is _none.
/// </summary>
public interface IEditAddLineButton : IButton
{
    bool CheckDispo { get; set; }
    string AutoFocusEntry { get; set; }
    AutoSaveEnum AutoSave { get; set; }
    GroupWarningInInventoryEnum GroupWarningInInventory { get; set; }
    ActionIfErrorDuringSaveEnum ActionIfErrorDuringSave { get; set; }
    string TagString { get; set; }
}


public interface IEditChangeLastLineButton : IButton
{
    string EditEntrySource { get; set; }
    string ColumnToChange { get; set; }
    string TagString { get; set; }
}


public interface IEditCheckVatPortButton : IButton
{
    string VatNoSource { get; set; }
    CheckVatPortModeEnum Mode { get; set; }
    string NameSource { get; set; }
    string AddressSource { get; set; }
    string Address2Source { get; set; }
    string PostalCodeSource { get; set; }
    string CitySource { get; set; }
    event EventHandler ReadCheckVatPort;
}


/// <summary>
/// IgnoreLot and IgnoreMplace are bool?, so null is a third state kept apart from true and false.
/// </summary>
public interface IEditCompareSwitch : ISwitch
{
    Color ColorWhenCompare { get; set; }
    bool? IgnoreLot { get; set; }
    bool? IgnoreMplace { get; set; }
    string TagString { get; set; }
}


/// <summary>
/// Value is typed object, so callers cast it to whatever the control holds; apart from TagString,
/// IsEnabled is the only member here that can be set.
/// </summary>
public interface IEditControl
{
    string Source { get; }
    object Value { get; }
    bool IsEnabled { get; set; }
    bool PreserveAfterTargetSigSelection { get; }
    string TagString { get; set; }
    bool Focus();
    void Unfocus();
    bool IsFocused { get; }
    void PageCreated(Microsoft.Maui.Controls.Page page);
}


/// <summary>
/// Only the date picker, date-time picker, entry, read-only image and switch contracts extend this,
/// and all of them except the read-only image also declare NoResetItem.
/// </summary>
public interface IEditControlWithResetValue : IEditControl
{
    void ResetValue();
}


public interface IEditDatePicker : IEditControlWithResetValue, IDatePicker
{
    object DefaultLineValue { get; set; }
    bool NoResetItem { get; set; }
}


/// <summary>
/// A grid layout that exposes its own DatePicker and TimePicker; SetDatePickerNullableDate takes
/// DateTime?, so null can be passed, and DateTimeValueChanged is an event of this contract rather
/// than of either picker.
/// </summary>
public interface IEditDateTimePicker : IEditControlWithResetValue, IGridLayout
{
    object DefaultLineValue { get; set; }
    bool NoResetItem { get; set; }
    Microsoft.Maui.Controls.DatePicker DatePicker { get; }
    Microsoft.Maui.Controls.TimePicker TimePicker { get; }
    event EventHandler DateTimeValueChanged;
    void SetDatePickerNullableDate(DateTime? dateTime);
}


public interface IEditDuplicateButton : IButton
{
    string NewJournal { get; set; }
    bool RefreshListViewAfterDuplication { get; set; }
    int PopAfterDuplication { get; set; }
    bool ResetSearchAfterDuplication { get; set; }
    bool GoToBundleListAfterDuplication { get; set; }
    string TagString { get; set; }
}


public interface IEditEditor : IEditControl, IEditor
{
    bool UpperCase { get; set; }
}


/// <summary>
/// Carries both the object Value from IEditControl and a typed DecimalValue, with Decimals as an
/// int setting; the after-search event comes in a synchronous and an asynchronous delegate form,
/// both declared on CalvoRia.Controls.Entry.
/// </summary>
public interface IEditEntry : IEditControlWithResetValue, IEntry
{
    int Decimals { get; set; }
    bool AutoAddLine { get; set; }
    object DefaultLineValue { get; set; }
    bool PreserveValue { get; set; }
    char QuantityChar { get; set; }
    string SourceNextFocus { get; set; }
    bool NoResetItem { get; set; }
    Microsoft.Maui.Controls.Label TargetSigLabel { get; }
    decimal DecimalValue { get; set; }
    event CalvoRia.Controls.Entry.AfterTargetSigSearchEventHandler AfterTargetSigSearch;
    event CalvoRia.Controls.Entry.AfterTargetSigSearchAsyncEventHandler AfterTargetSigSearchAsync;
}


public interface IEditExpression : IEditControl, ILabel
{
    string Expression { get; set; }
    void Compute();
}


public interface IEditForceSave : ILabel
{
    string TagString { get; set; }
}


/// <summary>
/// Holds the picture as a byte array with a BytesChanged event, bounded by MaxWidth and MaxHeight
/// as ints; IsImageSignature can only be read.
/// </summary>
public interface IEditImage : IEditControl, IGridLayout
{
    int MaxWidth { get; set; }
    int MaxHeight { get; set; }
    Aspect Aspect { get; set; }
    byte[] Bytes { get; set; }
    event EventHandler BytesChanged;
    PhotoActionEnum PhotoAction { get; set; }
    bool IsImageSignature { get; }
    Microsoft.Maui.Controls.Image Image { get; }
    Microsoft.Maui.Controls.Button ButtonEdit { get; }
}


/// <summary>
/// Unlike IEditImage it has no byte array; its image is described by the Table, Index and Field
/// strings.
/// </summary>
public interface IEditImageReadOnly : IEditControlWithResetValue, IGridLayout
{
    Aspect Aspect { get; set; }
    string Table { get; set; }
    string Index { get; set; }
    string Field { get; set; }
    Color ImageBackgroundColor { get; set; }
    Microsoft.Maui.Controls.Image Image { get; }
}


public interface IEditLinkToOrderPicker : IEditControl, IPicker
{
    int DesiredSelectedIndex { get; set; }
}


public interface IEditListButton : IButton
{
    string TargetSource { get; set; }
    string ReqSql { get; set; }
    bool ValidateEntry { get; set; }
    string TagString { get; set; }
}


public interface IEditMapLocation : IEditControl
{
    int RadiusKm { get; set; }
    GeolocationAccuracy Accuracy { get; set; }
}


/// <summary>
/// It is a label, not a picker, yet it shares IsCatMulti and ParentSource with IEditPicker.
/// </summary>
public interface IEditMultiPicker : IEditControl, ILabel
{
    string Placeholder { get; set; }
    string DialogText { get; set; }
    bool IsCatMulti { get; }
    string ParentSource { get; }
}


public interface IEditNoSavePrompt : ILabel
{
    string TagString { get; set; }
}


/// <summary>
/// This is the only button contract here that is also an IEditControl, so it has Source and Value
/// and takes TagString from that base instead of declaring it.
/// </summary>
public interface IEditPaymentButton : IEditControl, IButton
{
    string TargetSource { get; set; }
}


public interface IEditPicker : IEditControl, IPicker
{
    bool IsCatMulti { get; }
    string ParentSource { get; }
    string DisplayValue { get; }
}


public interface IEditPickingBehavior : IEditControl, ILabel
{
    string OutOfDocReasonSource { get; set; }
    OutOfDocBehaviorEnum OutOfDocBehavior { get; set; }
    TemporarySaveEnum TemporarySave { get; set; }
}


public interface IEditPickingState : IEditControl, ILabel
{
    PickingStateEnum PickingState { get; set; }
    string TextStart { get; set; }
}


public interface IEditScanButton : IButton
{
    string TargetSource { get; set; }
    string TagString { get; set; }
}


/// <summary>
/// LinkedEditEntry can only be read and is typed IEditEntry, so a stepper reaches its entry through
/// that contract.
/// </summary>
public interface IEditStepper : IEditControl, IStepper
{
    IEditEntry LinkedEditEntry { get; }
}


public interface IEditStreetEntry : IEditControl, CalvoRia.Controls.IAutoSuggestBox
{
    bool UpperCase { get; set; }
    string PostalCodeSource { get; set; }
}


public interface IEditSwitch : IEditControlWithResetValue, ISwitch
{
    bool NoResetItem { get; set; }
}


/// <summary>
/// This is not an IEditControl: its Source is declared here and can be set, unlike the read-only
/// IEditControl.Source.
/// </summary>
public interface ILastItemLabel : ILabel
{
    string Source { get; set; }
    string Mask { get; set; }
}


public interface ITargetSigLabel : IEditControl, ILabel
{
    string Origin { get; }
}
