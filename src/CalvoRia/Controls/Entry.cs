/*
 * Extends the platform text entry into a lookup field: once TargetSig is assigned, pressing
 * Completed posts the typed key to the server's /api/TargetSig endpoint and acts on the records it
 * returns. With no record, the text is cleared and the user is told in the style TargetSigNotFound
 * picks. With one record, the text becomes its Id. With several, the user picks one from a list.
 * Before the request, BeforeTargetSigSearch handlers can supply ReqSql2 and Params2. After it,
 * AfterTargetSigSearch handlers receive any DataSet built from returned XML. Side features are
 * upper-casing on unfocus, select-all on focus and per-outcome sound playback.
 */
using ValreZo;
using DalsaTia;
using CalvoRia.Classes;
using CalvoRia.Enums;
using ZalvoVex.PlatformMaui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

#nullable disable
namespace CalvoRia.Controls
{
  public class Entry : Microsoft.Maui.Controls.Entry
  {
    private bool _reserved;
    private bool _noKeyboard;
    public SigEnum targetSig;
    private string _source;
    private Microsoft.Maui.Controls.Label _targetSigLabel;
    private ActivityIndicator _activityIndicator;
    private string _targetSigComplWhere;
    private bool _targetSigNoWarning;
    private Entry.TargetSigNotFoundEnum _targetSigNotFound;
    private string _targetSigFoundSoundFile;
    private byte[] _targetSigFoundSoundBytes;
    private string _targetSigNotFoundSoundFile;
    private byte[] _targetSigNotFoundSoundBytes;
    private string _targetSigDialogSoundFile;
    private byte[] _targetSigDialogSoundBytes;
    private string _reqSql2ExtraColumns;
    private bool _upperCase;
    private bool _selectAllOnFocus;
    /// <summary>
    /// Public delegate field rather than an event; OnPropertyChanged invokes it whenever IsEnabled
    /// changes.
    /// </summary>
    public EventHandler IsEnabledChanged;

    public bool NoKeyboard
    {
      get => this._noKeyboard;
      set => this._noKeyboard = value;
    }

    /// <summary>
    /// Assigning any value other than _none also turns UpperCase on. Assigning _none leaves
    /// UpperCase as it was and still wires Completed.
    /// </summary>
    public SigEnum TargetSig
    {
      get => this.targetSig;
      set
      {
        this.targetSig = value;
        if (value != SigEnum._none)
          this.UpperCase = true;
        // Removing before adding keeps exactly one EntryCompleted subscription, so assigning
        // TargetSig repeatedly never triggers the lookup twice per Completed.
        this.Completed -= new EventHandler(this.EntryCompleted);
        this.Completed += new EventHandler(this.EntryCompleted);
      }
    }

    public virtual string Source
    {
      get => this._source;
      set => this._source = value;
    }

    public Microsoft.Maui.Controls.Label TargetSigLabel
    {
      get => this._targetSigLabel;
      set => this._targetSigLabel = value;
    }

    public ActivityIndicator ActivityIndicator
    {
      get => this._activityIndicator;
      set => this._activityIndicator = value;
    }

    public string TargetSigComplWhere
    {
      get => this._targetSigComplWhere;
      set => this._targetSigComplWhere = value;
    }

    public bool TargetSigNoWarning
    {
      get => this._targetSigNoWarning;
      set => this._targetSigNoWarning = value;
    }

    public Entry.TargetSigNotFoundEnum TargetSigNotFound
    {
      get => this._targetSigNotFound;
      set => this._targetSigNotFound = value;
    }

    /// <summary>
    /// The sound bytes are loaded first. The file name is kept only when the loader returned a
    /// non-empty array, otherwise it reads back as null. The bytes property keeps whatever the
    /// loader returned, even an empty array.
    /// </summary>
    public string TargetSigFoundSoundFile
    {
      get => this._targetSigFoundSoundFile;
      set
      {
        this.TargetSigFoundSoundBytes = Api.LoadSoundFile(value);
        if (this.TargetSigFoundSoundBytes != null && this.TargetSigFoundSoundBytes.Length != 0)
          this._targetSigFoundSoundFile = value;
        else
          this._targetSigFoundSoundFile = (string) null;
      }
    }

    public byte[] TargetSigFoundSoundBytes
    {
      get => this._targetSigFoundSoundBytes;
      set => this._targetSigFoundSoundBytes = value;
    }

    public string TargetSigNotFoundSoundFile
    {
      get => this._targetSigNotFoundSoundFile;
      set
      {
        this.TargetSigNotFoundSoundBytes = Api.LoadSoundFile(value);
        if (this.TargetSigNotFoundSoundBytes != null && this.TargetSigNotFoundSoundBytes.Length != 0)
          this._targetSigNotFoundSoundFile = value;
        else
          this._targetSigNotFoundSoundFile = (string) null;
      }
    }

    public byte[] TargetSigNotFoundSoundBytes
    {
      get => this._targetSigNotFoundSoundBytes;
      set => this._targetSigNotFoundSoundBytes = value;
    }

    public string TargetSigDialogSoundFile
    {
      get => this._targetSigDialogSoundFile;
      set
      {
        this.TargetSigDialogSoundBytes = Api.LoadSoundFile(value);
        if (this.TargetSigDialogSoundBytes != null && this.TargetSigDialogSoundBytes.Length != 0)
          this._targetSigDialogSoundFile = value;
        else
          this._targetSigDialogSoundFile = (string) null;
      }
    }

    public byte[] TargetSigDialogSoundBytes
    {
      get => this._targetSigDialogSoundBytes;
      set => this._targetSigDialogSoundBytes = value;
    }

    public string ReqSql2ExtraColumns
    {
      get => this._reqSql2ExtraColumns;
      set => this._reqSql2ExtraColumns = value;
    }

    /// <summary>
    /// Setting true switches the keyboard to character capitalisation with suggestions. Setting
    /// false only detaches the unfocus handler; the keyboard already set stays in place.
    /// </summary>
    public bool UpperCase
    {
      get => this._upperCase;
      set
      {
        this._upperCase = value;
        // Unsubscribing first means repeated true assignments leave a single ToUpperOnUnfocused
        // handler.
        this.Unfocused -= new EventHandler<FocusEventArgs>(this.ToUpperOnUnfocused);
        if (!this._upperCase)
          return;
        this.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter | KeyboardFlags.Suggestions);
        this.Unfocused += new EventHandler<FocusEventArgs>(this.ToUpperOnUnfocused);
      }
    }

    public bool SelectAllOnFocus
    {
      get => this._selectAllOnFocus;
      set
      {
        // The equality check keeps add and remove balanced, so the Focused handler is never
        // attached twice.
        if (this._selectAllOnFocus == value)
          return;
        this._selectAllOnFocus = value;
        if (this._selectAllOnFocus)
          this.Focused += new EventHandler<FocusEventArgs>(this.SelectAllOnFocused);
        else
          this.Focused -= new EventHandler<FocusEventArgs>(this.SelectAllOnFocused);
      }
    }

    private void SelectAllOnFocused(object a, FocusEventArgs b)
    {
      // Dispatch queues SelectAllText instead of running it inside the Focused handler, so the
      // selection is applied after the current focus event returns.
      this.Dispatcher.Dispatch(new Action(this.SelectAllText));
    }

    /// <summary>
    /// Defaults: no lookup target, warnings shown, no not-found message, no upper-casing, white
    /// background, black text. Text starts as an empty string rather than null.
    /// </summary>
    public Entry()
    {
      this._reserved = false;
      this.targetSig = SigEnum._none;
      this._targetSigNoWarning = false;
      this._targetSigNotFound = Entry.TargetSigNotFoundEnum.None;
      this._upperCase = false;
      this.BackgroundColor = Colors.White;
      this.TextColor = Colors.Black;
      this.Text = "";
    }

    /// <summary>
    /// With Text "AB", the cursor goes to 0 and the selection length to 2. With null or empty text,
    /// only focus is requested.
    /// </summary>
    public void FocusAndSelectAll()
    {
      this.Focus();
      // A null Text makes the lifted comparison false, so the null case returns here along with
      // the empty case.
      if (!(this.Text?.Length > 0))
        return;
      this.CursorPosition = 0;
      this.SelectionLength = this.Text.Length;
    }

    private void ToUpperOnUnfocused(object a, EventArgs b)
    {
      // Skipping text that is already upper case avoids reassigning Text and raising a change for
      // nothing. ToUpper follows the current culture.
      if (this.Text == null || this.Text == this.Text.ToUpper())
        return;
      this.Text = this.Text.ToUpper();
    }

    /// <summary>
    /// Clears both the entry and the companion label, if one is attached.
    /// </summary>
    public void ResetToEmpty()
    {
      this.Text = "";
      if (this.TargetSigLabel == null)
        return;
      this.TargetSigLabel.Text = "";
    }

    /// <summary>
    /// Maps each outcome to its preloaded byte array. An unknown value passes null to
    /// Api.PlaySound.
    /// </summary>
    public void PlaySound(Entry.PlaySoundEnum playSoundEnum)
    {
      byte[] source;
      switch (playSoundEnum)
      {
        case Entry.PlaySoundEnum.Found:
          source = this.TargetSigFoundSoundBytes;
          break;
        case Entry.PlaySoundEnum.NotFound:
          source = this.TargetSigNotFoundSoundBytes;
          break;
        case Entry.PlaySoundEnum.Dialog:
          source = this.TargetSigDialogSoundBytes;
          break;
        default:
          source = (byte[]) null;
          break;
      }
      Api.PlaySound(source);
    }

    /// <summary>
    /// async void adapter so the Task-returning lookup can be attached to the Completed event.
    /// </summary>
    internal async void EntryCompleted(object a, EventArgs b)
    {
      await this.OnEditEntryTargetSigCompleted(a, b);
    }

    /// <summary>
    /// Outcomes that reach the after-search hooks are not found, single match, and list choice or
    /// list dismissal. A request failure or a declined warning returns early without them.
    /// </summary>
    public virtual async Task OnEditEntryTargetSigCompleted(object sender, EventArgs e)
    {
      // Blank or whitespace input clears the label too and sends no request.
      if (string.IsNullOrWhiteSpace(this.Text))
      {
        this.ResetToEmpty();
        return;
      }
      List<TargetSigResult.RecordDescriptor> records = null;
      DataSet ds2 = null;
      this.ActivityIndicator?.SetActive(true);
      Entry.BeforeTargetSigSearchEventArgs beforeArgs = new Entry.BeforeTargetSigSearchEventArgs();
      // Synchronous handlers run first, then asynchronous ones are awaited. Both see the same args
      // object, so a later handler can overwrite ReqSql2 or Params2 set by an earlier one.
      this.BeforeTargetSigSearch?.Invoke(this, beforeArgs);
      await this.OnBeforeTargetSigSearchAsync(beforeArgs);
      // Module is the enum member's name, for example SigEnum.CLI is sent as "CLI". ReqSql2 and
      // Params2 stay null unless a before-handler set them.
      TargetSigDescriptor descriptor = new TargetSigDescriptor()
      {
        IdUser = BaseCustomPage.IdUser,
        Key = this.Text,
        Module = this.targetSig.ToString(),
        Source = this.Source,
        ComplWhere = this.TargetSigComplWhere,
        ReqSql2 = beforeArgs.ReqSql2,
        Params2 = beforeArgs.Params2
      };
      try
      {
        using (var client = BaseCustomPage.GetHttpClient(string.Concat(BaseCustomPage.BaseUrl, "/api/TargetSig")))
        {
          using (StringContent content = new StringContent(JsonConvert.SerializeObject((object) descriptor), Encoding.UTF8, "application/json"))
          {
            // A transport error, a server-reported Error and an XML parse error are all turned
            // into exceptions. Their messages reach the user through the stop dialog in the catch
            // block.
            var (result, error) = await client.PostDataAsync<TargetSigResult>((HttpContent) content);
            if (error != null)
              throw new Exception(error);
            if (result.Error != null)
              throw new Exception(result.Error);
            records = result.Result;
            if (result.Xml != null)
            {
              // The XML becomes a DataSet named "ds", which stays null when the server sent no
              // XML. It is only handed to the after-search hooks.
              ds2 = MercatorApi.Api.DataSetFromXmlString(result.Xml, "ds", out string xmlError);
              if (xmlError != null)
                throw new ApplicationException(xmlError);
            }
            this.ActivityIndicator?.SetActive(false);
          }
        }
      }
      catch (Exception ex)
      {
        // The indicator is switched off here as well, because an exception skips the success-path
        // call.
        this.ActivityIndicator?.SetActive(false);
        this.ResetToEmpty();
        Vibration.Vibrate();
        this.PlaySound(Entry.PlaySoundEnum.Dialog);
        await Dialogs.Stop(this.FindParentPage(), ex.Message);
        // The user may have typed while the stop dialog was open, so any text present afterwards
        // is cleared again.
        if (!string.IsNullOrWhiteSpace(this.Text))
        {
          Vibration.Vibrate();
          this.Text = "";
        }
        return;
      }
      // Feedback by mode: Stop vibrates, shows a blocking dialog and vibrates again if text was
      // entered meanwhile. The toast modes show the message and then vibrate. None only plays the
      // sound and vibrates.
      if (records.Count == 0)
      {
        this.ResetToEmpty();
        this.Focus();
        this.PlaySound(Entry.PlaySoundEnum.NotFound);
        switch (this.TargetSigNotFound)
        {
          case Entry.TargetSigNotFoundEnum.Stop:
            Vibration.Default.Vibrate();
            await Dialogs.Stop(this.FindParentPage(), this.MessageNotFound);
            if (!string.IsNullOrWhiteSpace(this.Text))
            {
              Vibration.Default.Vibrate();
              this.Text = "";
            }
            break;
          case Entry.TargetSigNotFoundEnum.ToastShortBottom:
            Api.ShowToastShortBottom(this.MessageNotFound);
            break;
          case Entry.TargetSigNotFoundEnum.ToastShortCenter:
            Api.ShowToastShortCenter(this.MessageNotFound);
            break;
          case Entry.TargetSigNotFoundEnum.ToastLongBottom:
            Api.ShowToastLongBottom(this.MessageNotFound);
            break;
          case Entry.TargetSigNotFoundEnum.ToastLongCenter:
            Api.ShowToastLongCenter(this.MessageNotFound);
            break;
        }
        if (this.TargetSigNotFound != Entry.TargetSigNotFoundEnum.Stop)
          Vibration.Default.Vibrate();
      }
      else if (records.Count == 1)
      {
        // A warning is shown only when TargetSigNoWarning is false and the record carries
        // non-blank warning text. Choosing Cancel in the dialog sets cancel to true.
        bool cancel = !this.TargetSigNoWarning && !string.IsNullOrWhiteSpace(records[0].Warning);
        if (cancel)
          cancel = !await Dialogs.AnswerOkCancel(this.FindParentPage(), records[0].Warning);
        if (cancel)
        {
          // A declined warning clears the entry, refocuses it for a new key and returns without
          // raising the after-search hooks.
          this.ResetToEmpty();
          this.Focus();
          Vibration.Default.Vibrate();
          return;
        }
        // The typed key is replaced by the record's Id, and the label shows its Lib text.
        this.Text = records[0].Id;
        if (this.TargetSigLabel != null)
          this.TargetSigLabel.Text = records[0].Lib;
        this.PlaySound(Entry.PlaySoundEnum.Found);
      }
      else
      {
        this.PlaySound(Entry.PlaySoundEnum.Dialog);
        // The list shows each record's Lib property. The prompt is one of four translations chosen
        // by the current language.
        TargetSigResult.RecordDescriptor record = await Dialogs.AskList<TargetSigResult.RecordDescriptor>(this.FindParentPage(), MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Welcher Rekord?", "Which record?", "Welke fiche?", "Quelle fiche ?"), records, "Lib");
        // A null result means the list was dismissed. The entry is cleared, but the after-search
        // hooks still run with the DataSet.
        if (record == null)
        {
          this.ResetToEmpty();
        }
        else
        {
          bool cancel = !this.TargetSigNoWarning && !string.IsNullOrWhiteSpace(record.Warning);
          if (cancel)
            cancel = !await Dialogs.AnswerOkCancel(this.FindParentPage(), record.Warning);
          if (cancel)
          {
            this.ResetToEmpty();
            this.Focus();
            Vibration.Default.Vibrate();
            return;
          }
          // Unlike the single-match branch, a record chosen from the list plays no Found sound.
          this.Text = record.Id;
          if (this.TargetSigLabel != null)
            this.TargetSigLabel.Text = record.Lib;
        }
      }
      await this.OnAfterTargetSigSearch(new Entry.AfterTargetSigSearchEventArgs(ds2, this.TargetSigLabel));
    }

    /// <summary>
    /// Returns the localized not-found text for the current target. Targets without a specific
    /// message fall through to the generic no-record text.
    /// </summary>
    public string MessageNotFound
    {
      get
      {
        if (this.targetSig == SigEnum.CLI)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Kunde nicht gefunden!", "Customer not found!", "Klant niet gevonden!", "Client non trouvé !");
        if (this.targetSig == SigEnum.FOU)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Lieferant nicht gefunden!", "Supplier not found!", "Leverancier niet gevonden!", "Fournisseur non trouvé !");
        if (this.targetSig == SigEnum.STOCK)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Ware nicht gefunden!", "Item not found!", "Artikel niet gevonden!", "Article non trouvé !");
        if (this.targetSig == SigEnum.GEN)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Allgemeines Konto nicht gefunden!", "General account not found!", "Algemene rekening niet gevonden!", "Compte général non trouvé !");
        if (this.targetSig == SigEnum.ANA)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Analytisches Konto nicht gefunden!", "Analytic account not found!", "Analytische rekening niet gevonden!", "Compte analytique non trouvé !");
        if (this.targetSig == SigEnum.TACT)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Kontaktperson nicht gefunden!", "Contact not found!", "Contactpersoon niet gevonden!", "Contact non trouvé !");
        if (this.targetSig == SigEnum.XLEAD)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Interessent nicht gefunden!", "Lead not found!", "Prospekt niet gevonden!", "Prospect non trouvé !");
        if (this.targetSig == SigEnum.YPREST)
          return MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Leistungserbringer nicht gefunden!", "Provider not found!", "Dienstverlener niet gevonden!", "Prestataire non trouvé !");
        return this.targetSig == SigEnum.MPLACE ? MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Standort nicht gefunde !", "Location not found!", "Locatie niet gevonden!", "Emplacement non trouvé !") : MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Keiner Datensatz gefunden!", "No record found!", "Geen record gevonden!", "Aucun enregistrement trouvé !");
      }
    }

    public event Entry.BeforeTargetSigSearchEventHandler BeforeTargetSigSearch;

    public event Entry.BeforeTargetSigSearchAsyncEventHandler BeforeTargetSigSearchAsync;

    /// <summary>
    /// Public way to raise the synchronous before-search event. The lookup itself invokes the event
    /// directly.
    /// </summary>
    public void OnBeforeTargetSigSearch(Entry.BeforeTargetSigSearchEventArgs beforeTargetSigSearchEventArgs)
    {
      this.BeforeTargetSigSearch?.Invoke(this, beforeTargetSigSearchEventArgs);
    }

    public async Task OnBeforeTargetSigSearchAsync(Entry.BeforeTargetSigSearchEventArgs beforeTargetSigSearchEventArgs)
    {
      // Copying the delegate to a local means a handler removed on another thread cannot null it
      // between the check and the call.
      Entry.BeforeTargetSigSearchAsyncEventHandler handler = this.BeforeTargetSigSearchAsync;
      if (handler == null)
        return;
      // If several asynchronous handlers are attached, all of them run, but only the Task returned
      // by the last one is awaited.
      await handler(this, beforeTargetSigSearchEventArgs);
    }

    public event Entry.AfterTargetSigSearchEventHandler AfterTargetSigSearch;

    public event Entry.AfterTargetSigSearchAsyncEventHandler AfterTargetSigSearchAsync;

    /// <summary>
    /// The synchronous handlers run first, then the asynchronous handler is awaited.
    /// </summary>
    protected async Task OnAfterTargetSigSearch(Entry.AfterTargetSigSearchEventArgs e)
    {
      this.AfterTargetSigSearch?.Invoke(this, e);
      Entry.AfterTargetSigSearchAsyncEventHandler handler = this.AfterTargetSigSearchAsync;
      if (handler == null)
        return;
      await handler(this, e);
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);
      // The name is compared as a plain string; only IsEnabled changes raise IsEnabledChanged.
      if (!(propertyName == "IsEnabled"))
        return;
      this.IsEnabledChanged?.Invoke(this, EventArgs.Empty);
    }

    private void SelectAllText()
    {
      this.CursorPosition = 0;
      // A null Text gives a zero-length selection.
      this.SelectionLength = this.Text == null ? 0 : this.Text.Length;
    }

    /// <summary>
    /// Carried from the before-search handlers into the request descriptor as ReqSql2 and Params2.
    /// </summary>
    public class BeforeTargetSigSearchEventArgs : EventArgs
    {
      private string _reqSql2;
      private Dictionary<string, object> _params2;

      public string ReqSql2
      {
        get => this._reqSql2;
        set => this._reqSql2 = value;
      }

      public Dictionary<string, object> Params2
      {
        get => this._params2;
        set => this._params2 = value;
      }
    }

    /// <summary>
    /// Read-only data for after-search handlers: the optional DataSet parsed from returned XML, and
    /// the label the lookup filled.
    /// </summary>
    public class AfterTargetSigSearchEventArgs : EventArgs
    {
      private readonly DataSet _ds2;
      private readonly Microsoft.Maui.Controls.Label _targetSigLabel;

      public DataSet Ds2 => this._ds2;

      public Microsoft.Maui.Controls.Label TargetSigLabel => this._targetSigLabel;

      public AfterTargetSigSearchEventArgs(DataSet ds2, Microsoft.Maui.Controls.Label targetSigLabel)
      {
        this._ds2 = ds2;
        this._targetSigLabel = targetSigLabel;
      }
    }

    public delegate Task AfterTargetSigSearchAsyncEventHandler(
      object sender,
      Entry.AfterTargetSigSearchEventArgs e);

    public delegate void AfterTargetSigSearchEventHandler(
      object sender,
      Entry.AfterTargetSigSearchEventArgs e);

    public delegate Task BeforeTargetSigSearchAsyncEventHandler(
      object sender,
      Entry.BeforeTargetSigSearchEventArgs e);

    public delegate void BeforeTargetSigSearchEventHandler(
      object sender,
      Entry.BeforeTargetSigSearchEventArgs e);

    /// <summary>
    /// Chooses which of the three loaded byte arrays PlaySound passes on.
    /// </summary>
    public enum PlaySoundEnum
    {
      Found,
      NotFound,
      Dialog,
    }

    /// <summary>
    /// Selects the feedback for a lookup with no results. None, the constructor default, shows no
    /// message.
    /// </summary>
    public enum TargetSigNotFoundEnum
    {
      None,
      Stop,
      ToastShortBottom,
      ToastShortCenter,
      ToastLongBottom,
      ToastLongCenter,
    }
  }
}
