/*
 * Turns an int result code and an int language selector into one fixed display string through two
 * levels of switch: the outer switch picks the code, and that code's own inner switch picks the
 * literal for the language. The codes are public constants grouped in runs by hundreds, and every
 * message is a string literal, so nothing is built at run time and no state survives between
 * calls. A language value not labelled in a code's inner switch takes that code's English default.
 * A code with no case drops out of the outer switch to one final English "unknown error".
 */
using System;

namespace pelrorix
{
    /// <summary>
    /// Holds only constants and one static method, so there is no instance state and nothing to set
    /// up before calling ErrorText. Because the values are const, C# copies them into each calling
    /// assembly when it compiles. Renumbering one here therefore only reaches callers that are
    /// rebuilt; a caller left unbuilt keeps the old number and gets a different text.
    /// </summary>
    public class ExceptionCodes
    {
        /// <summary>
        /// Zero is the one code ErrorText answers without looking at lang. Each constant below is
        /// also a case label in ErrorText, and C# rejects duplicate labels, so giving two constants
        /// the same value would stop the method compiling rather than quietly choose one of the two
        /// texts.
        /// </summary>
        public const int EFT_E_SUCCESS = 0;
        /* dataLinkException */
        public const int EFT_E_DATA_LINK_TIMEOUT = 101;
        /// <summary>
        /// The block comments above each run label the hundreds, but nothing in the code derives a
        /// group from the number; each code is matched only by its exact value. The 1xx run covers
        /// 101 to 103.
        /// </summary>
        public const int EFT_E_DATA_LINK_REJECT = 102;
        /// <summary>
        /// 103 is kept apart from EFT_E_SOCKET_ERROR (805) and EFT_E_CLIENT_SOCKET_CLOSED (814).
        /// Each has its own case, so their English results differ: "the socket link was reset"
        /// here, against "connection problem with the driver process" and "client session closed".
        /// </summary>
        public const int EFT_E_SOCKET_LINK_ERROR = 103;
        /* driverException */
        public const int EFT_E_NO_DRIVER_AVAILABLE = 201;
        /// <summary>
        /// 202 sits beside EFT_E_NO_DRIVER_AVAILABLE (201). The English defaults are "the device is
        /// currently used by other ECR" and "no device is currently available", so the pair
        /// separates a busy device from an absent one.
        /// </summary>
        public const int EFT_E_DRIVER_USED = 202;
        /* driverApiException */
        public const int EFT_E_SESSION_BUSY = 301;
        /// <summary>
        /// The 3xx run is unbroken from 301 to 308, and each value has its own case. A code between
        /// 309 and 399 has no constant, falls out of the outer switch and returns "unknown error".
        /// </summary>
        public const int EFT_E_SESSION_NOT_CONNECTED = 302;
        public const int EFT_E_INVALID_REQUEST = 303;
        public const int EFT_E_MISSING_AMOUNT = 304;
        public const int EFT_E_INVALID_ARGUMENTS = 305;
        public const int EFT_E_MESSAGE_IGNORED = 306;
        public const int EFT_E_INVALID_STATE = 307;
        public const int EFT_E_UNSUPPORTED_DEVICE_COMMAND = 308;
        /* driverProcessException */
        public const int EFT_E_GENERIC_DRIVER_ERROR = 400;
        /// <summary>
        /// The 4xx run starts at 400 rather than 401, stops at 411 and then jumps to 420. Codes 412
        /// to 419 have no case, so ErrorText returns its final "unknown error" for them.
        /// </summary>
        public const int EFT_E_APPLICATION_TIMEOUT = 401;
        public const int EFT_E_RECORD_SIZE = 402;
        public const int EFT_E_INVALID_RECORD = 403;
        public const int EFT_E_NOT_ABORTED = 404;
        public const int EFT_E_ABORTED = 405;
        public const int EFT_E_INVALID_FORMAT = 406;
        public const int EFT_E_UNSUPPORTED_CURRENCY = 407;
        public const int EFT_E_DRIVER_BUSY = 408;
        public const int EFT_E_JOURNAL_ACCESS = 409;
        public const int EFT_E_CLOSE_SHIFT = 410;
        public const int EFT_E_ECR_TIMEOUT = 411;
        /// <summary>
        /// 420 has its own case, yet its English default is the same "unknown error" string the
        /// method returns for codes it does not know. In English, a 420 and an unlisted code such
        /// as 999 therefore produce identical text.
        /// </summary>
        public const int EFT_E_UNKNOWN_ERROR = 420;
        /* eftPosException */
        public const int EFT_E_CLIENT_NOT_READY = 501;
        /// <summary>
        /// No constant holds 502, so ErrorText(502, any lang) ends at the final "unknown error".
        /// Apart from that gap, the 5xx run covers 501 and 503 to 521.
        /// </summary>
        public const int EFT_E_CARD_REMOVED = 503;
        public const int EFT_E_SHIFT_CLOSED = 504;
        public const int EFT_E_CARD_NOT_REMOVED = 505;
        public const int EFT_E_TRY_LATER = 506;
        public const int EFT_E_AMOUNT_ZERO = 507;
        public const int EFT_E_NOT_ALLOWED = 508;
        public const int EFT_E_WRONG_CASHIER = 509;
        public const int EFT_E_WRONG_ECRID = 510;
        public const int EFT_E_WRONG_PRINTMODE = 511;
        public const int EFT_E_WRONG_TERMINAL = 512;
        public const int EFT_E_NEED_BALANCE = 513;
        public const int EFT_E_REQUEST_FAILED = 514;
        public const int EFT_E_UNSUPPORTED_FUNCTION = 515;
        /// <summary>
        /// Only the trailing underscore sets this name apart from EFT_E_AUTH_FILL_IN_VOUCHER (614).
        /// The values differ (516 against 614), but both cases return "fill in emergency slip" as
        /// their English default.
        /// </summary>
        public const int EFT_E_AUTH_FILL_IN_VOUCHER_ = 516;
        public const int EFT_E_DEVICE_COMMAND_FAILED = 517;
	    public const int EFT_E_ICC_TIMEOUT = 518;
        public const int EFT_E_ICC_CARD_IS_REMOVED = 519;
        public const int EFT_E_INVALID_FORMAT_TRM_REPLY = 520;
        public const int EFT_E_TRM_BUSY = 521;
        /* eftPosHostException */
        public const int EFT_E_AUTH_FAILED = 600;
        /// <summary>
        /// 601 and EFT_E_AUTH_DENIED_MSC (620) are separate codes with separate cases. Only 601's
        /// texts carry a bracketed simulation marker, and EFT_E_AUTH_FAILED (600) reads
        /// "authorization rejected", so the three refusals stay apart in English.
        /// </summary>
        public const int EFT_E_AUTH_DENIED = 601;
        public const int EFT_E_AUTH_LIMIT_EXCEEDED = 602;
        public const int EFT_E_AUTH_DOUBLE_OPERATION = 603;
        public const int EFT_E_AUTH_CARDHOLDER_ABORT = 604;
        public const int EFT_E_AUTH_CARDHOLDER_TIMEOUT = 605;
        public const int EFT_E_AUTH_REVERSAL_INVALID = 606;
        /// <summary>
        /// 607 returns the same English text as EFT_E_SHIFT_CLOSED (504), "shift closed". Only the
        /// code passed in, not the returned string, shows whether it was the 5xx or the 6xx value.
        /// </summary>
        public const int EFT_E_AUTH_SHIFT_CLOSED = 607;
        /// <summary>
        /// The 6xx run skips 608 and 609, and later 619. ErrorText answers each of those with
        /// "unknown error", because the outer switch has no default label.
        /// </summary>
        public const int EFT_E_AUTH_UNKNOWN_TRANSACTION = 610;
        public const int EFT_E_AUTH_CASH_OR_OTHER_CARD = 611;
        public const int EFT_E_AUTH_CASH_PICKUP_REFUSED = 612;
        public const int EFT_E_AUTH_CASH_LIMIT_EXCEEDED = 613;
        public const int EFT_E_AUTH_FILL_IN_VOUCHER = 614;
        public const int EFT_E_AUTH_CARD_PICKUP = 615;
        public const int EFT_E_AUTH_WAIT = 616;
        public const int EFT_E_AUTH_CONTACT_BANK = 617;
        /// <summary>
        /// 618 sits in the 6xx run but has no AUTH prefix. Its case is the only one that labels
        /// just four languages; see its inner switch in ErrorText.
        /// </summary>
        public const int EFT_E_INVALID_TRACK_DATA = 618;
        public const int EFT_E_AUTH_DENIED_MSC = 620;
        /* driverApiException */
        public const int EFT_E_FIELD_OUT_OF_BUFFER = 701;
        /// <summary>
        /// The 7xx run holds only 701 and 702. Its block comment repeats the 3xx group label, but
        /// the two runs are distinct values with distinct cases and texts.
        /// </summary>
        public const int EFT_E_FORMAT_ERROR = 702;
        /* apiException */
        public const int EFT_E_CLIENT_SESSION_BUSY = 801;
        /// <summary>
        /// The 8xx run goes from 801 to 818 but skips 808, which therefore reaches the final
        /// "unknown error" return.
        /// </summary>
        public const int EFT_E_EXCEPTION = 802;
        public const int EFT_E_TIMEOUT = 803;
        public const int EFT_E_NOT_PREPARED = 804;
        public const int EFT_E_SOCKET_ERROR = 805;
        public const int EFT_E_NO_OPERATION_PENDING = 806;
        public const int EFT_E_STATE_UNEXPECTED = 807;
        public const int EFT_E_OUT_OF_SINKS = 809;
        public const int EFT_E_INVALID_SINK = 810;
        public const int EFT_E_RECEIPT_UNAVAILABLE = 811;
        public const int EFT_E_INVALID_ATTRIBUTE_REF = 812;
        public const int EFT_E_NO_APPLICATION = 813;
        public const int EFT_E_CLIENT_SOCKET_CLOSED = 814;
        public const int EFT_E_CLIENT_NO_CONNECT = 815;
        public const int EFT_E_NO_DEVICE = 816;
        public const int EFT_E_BUFFER_OVERFLOW = 817;
        /// <summary>
        /// 818 is the highest code handled. Any larger value, and any negative one, has no case and
        /// gets the English "unknown error" whatever lang is.
        /// </summary>
        public const int EFT_E_NOT_IMPLEMENTED = 818;

        /// <summary>
        /// Returns the message for exceptionCode in language lang and never null, since every path
        /// ends in a string literal. Trace: ErrorText(EFT_E_CARD_REMOVED,
        /// ExceptionDescriptions.FRENCH) enters the 503 case, matches FRENCH and returns "Carte
        /// retirée". ErrorText(503, a lang matching none of the ten labels) takes that case's
        /// default, "card removed". ErrorText(999, any lang) matches no case and returns "unknown
        /// error". The method reads no fields and writes nothing, so calls can run in any order and
        /// repeat freely.
        /// </summary>
        public static String ErrorText(int exceptionCode, int lang)
        {
            /* unsuccessfull return codes of eft operations */
            switch (exceptionCode)
            {
                case EFT_E_SUCCESS:
                    // Success is handled before any language switch. The empty string comes back
                    // for every lang, and this is the only case that never consults lang.
                    return "";
                /* eftPosTimeoutError */
                case EFT_E_DATA_LINK_TIMEOUT:
                    // Every inner label ends in return, which meets C#'s rule against falling from
                    // one outer case into the next without a single break. Trace for 101: GERMAN
                    // returns the German literal, FRENCH the French one, and a lang matching none
                    // of the ten labels reaches default and returns "data link timeout".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Zeitüberlauf der Datenverbindung";
                        case ExceptionDescriptions.FRENCH: return "Time-out de la liaison de données";
                        case ExceptionDescriptions.ITALIAN: return "Timeout di connessione";
                        case ExceptionDescriptions.POLISH: return "Przekroczenie czasu po³±czenia";
                        case ExceptionDescriptions.HUNGARIAN: return "Idõtúllépés az adatkapcsolatban";
                        case ExceptionDescriptions.SLOVENIAN: return "Postopek prekinjen";
                        case ExceptionDescriptions.CROATIAN: return "Vremenski prekid veze podataka";
                        case ExceptionDescriptions.CZECH: return "Pøekroèení èasu datového okruhu";
                        case ExceptionDescriptions.SLOVAKIAN: return "Uplynutie èasu dátového spojenia";
                        case ExceptionDescriptions.ROMANIAN: return "Întrerupere conexiune date";
                        // The default catches every lang not among the ten labels above, including
                        // out-of-range numbers. No separate range check on lang is needed anywhere
                        // in the method.
                        default:
                            return "data link timeout";
                    }
                case EFT_E_DATA_LINK_REJECT:
                    // 102's English default is "the data link was reset". The ten localized texts
                    // are separate literals, so rewording the English line here leaves every other
                    // language as it was.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Datenverbindung wurde zurückgesetzt";
                        case ExceptionDescriptions.FRENCH: return "La liaison de données a été refusée";
                        case ExceptionDescriptions.ITALIAN: return "La connessione è stata rifiutata";
                        case ExceptionDescriptions.POLISH: return "Po³±czenie zosta³o anulowane";
                        case ExceptionDescriptions.HUNGARIAN: return "Az adatkapcsolat helyreállításra került";
                        case ExceptionDescriptions.SLOVENIAN: return "Postopek zavrnjen";
                        case ExceptionDescriptions.CROATIAN: return "Veza podataka je ponovo uspostavljena";
                        case ExceptionDescriptions.CZECH: return "Datový okruh pozastaven";
                        case ExceptionDescriptions.SLOVAKIAN: return "Dátové spojenie bolo vynulované";
                        case ExceptionDescriptions.ROMANIAN: return "Respingere conexiune date";
                        default:
                            return "the data link was reset";
                    }
                case EFT_E_SOCKET_LINK_ERROR:
                    // 103 repeats the layout of 102. Its English default differs from 102's only
                    // in naming a socket link instead of a data link.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Socketverbindung wurde zurückgesetzt";
                        case ExceptionDescriptions.FRENCH: return "Erreur de la liaison socket";
                        case ExceptionDescriptions.ITALIAN: return "La connessione socket è stata rifiutata";
                        case ExceptionDescriptions.POLISH: return "Po³±czenie z gniazdem zosta³o anulowane";
                        case ExceptionDescriptions.HUNGARIAN: return "A socket-kapcsolat helyreállításra került";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaka v povezavi";
                        case ExceptionDescriptions.CROATIAN: return "Veza utiènice je ponovo uspostavljena";
                        case ExceptionDescriptions.CZECH: return "Socket-spojení pozastaveno";
                        case ExceptionDescriptions.SLOVAKIAN: return "Soketové spojenie bolo vynulované";
                        case ExceptionDescriptions.ROMANIAN: return "Eroare conexiune";
                        default:
                            return "the socket link was reset";
                    }
                /* eftPosDriverException */
                case EFT_E_NO_DRIVER_AVAILABLE:
                    // 201 reports that no device is currently available. EFT_E_NO_DEVICE (816) is
                    // a different code whose default says no device information is available, so
                    // the two must not be merged when texts are edited.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Zurzeit ist kein Gerät verfügbar";
                        case ExceptionDescriptions.FRENCH: return "Aucun dispositif n'est actuellement disponible";
                        case ExceptionDescriptions.ITALIAN: return "Nessun dispositivo presente";
                        case ExceptionDescriptions.POLISH: return "W tej chwili ¿adne urz±dzenie nie jest dostêpne";
                        case ExceptionDescriptions.HUNGARIAN: return "Jelenleg egy eszköz sem áll rendelkezésre";
                        case ExceptionDescriptions.SLOVENIAN: return "Terminal ni na voljo";
                        case ExceptionDescriptions.CROATIAN: return "Trenutno nema dostupnih ureðaja";
                        case ExceptionDescriptions.CZECH: return "Momentálnì ¾ádný aparát k dispozici";
                        case ExceptionDescriptions.SLOVAKIAN: return "Momentálne nie je k dispozícii ¾iadny prístroj";
                        case ExceptionDescriptions.ROMANIAN: return "Pe moment nu este disponibil nici un aparat";
                        default:
                            return "no device is currently available";
                    }
                case EFT_E_DRIVER_USED:
                    // 202's strings are returned as written, with no ECR number or device name
                    // inserted. The method has no parameter through which such detail could reach
                    // the text.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Zurzeit ist das Gerät durch andere ECR besetzt";
                        case ExceptionDescriptions.FRENCH: return "Le dispositif est actuellement utilisé par un autre ECR";
                        case ExceptionDescriptions.ITALIAN: return "Nessun dispositivo presente";
                        case ExceptionDescriptions.POLISH: return "W tej chwili urz±dzenie jest zajête przez inne ECR";
                        case ExceptionDescriptions.HUNGARIAN: return "Jelenleg az eszközt egy másik ECR használja";
                        case ExceptionDescriptions.SLOVENIAN: return "Terminal v uporabi pri drugi blagajni";
                        case ExceptionDescriptions.CROATIAN: return "Trenutno je ureðaj zauzet s drugim ECR";
                        case ExceptionDescriptions.CZECH: return "Momentálnì je aparát obsazen jinýmy ECR zákazníky";
                        case ExceptionDescriptions.SLOVAKIAN: return "Momentálne je prístroj obsadený iným ECR";
                        case ExceptionDescriptions.ROMANIAN: return "Pe moment aparatul este utilizat de alþi ECR";
                        default:
                            return "the device is currently used by other ECR";
                    }
                /* eftPosApiException */
                case EFT_E_SESSION_BUSY:
                    // 301 reports a session busy with another operation. EFT_E_DRIVER_BUSY (408)
                    // and EFT_E_CLIENT_SESSION_BUSY (801) have their own cases with similar
                    // wording, so a wording change meant for all three has to be made in three
                    // places.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Sitzung ist mit einer anderen Operation beschäftigt";
                        case ExceptionDescriptions.FRENCH: return "La session en cours est occupée par une autre opération";
                        case ExceptionDescriptions.ITALIAN: return "La sessione è in uso da un altra operazione";
                        case ExceptionDescriptions.POLISH: return "W tej sesji wykonywana jest inna operacja";
                        case ExceptionDescriptions.HUNGARIAN: return "Az ülés jelenleg egy másik mûvelettel foglalkozik";
                        case ExceptionDescriptions.SLOVENIAN: return "Session busy";
                        case ExceptionDescriptions.CROATIAN: return "Sjednica se bavi s drugom operacijom";
                        case ExceptionDescriptions.CZECH: return "Relace je momentálnì zamìstnána jinými výkony";
                        case ExceptionDescriptions.SLOVAKIAN: return "Relácia je zaneprázdnená  inou operáciou";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiunea este indisponibilã datoritã altor operaþiuni";
                        default:
                            return "session is busy with another operation";
                    }
                case EFT_E_SESSION_NOT_CONNECTED:
                    // 302 gives "session is not connected to a device". A failure to connect at
                    // driver level is the separate code 815, which returns "failed to connect to
                    // driver process".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Sitzung ist mit keinem Gerät verbunden";
                        case ExceptionDescriptions.FRENCH: return "La session n'est connectée à aucun dispositif";
                        case ExceptionDescriptions.ITALIAN: return "La sessione non è collegata a nessun dispositivo";
                        case ExceptionDescriptions.POLISH: return "Brak po³±czenia z urz±dzeniem w tej sesji";
                        case ExceptionDescriptions.HUNGARIAN: return "Az ülés nem kapcsolódik semmilyen eszközhöz";
                        case ExceptionDescriptions.SLOVENIAN: return "Session not connected";
                        case ExceptionDescriptions.CROATIAN: return "Sjednica nije povezana s drugim ureðajem";
                        case ExceptionDescriptions.CZECH: return "Relace není napojena na aparát";
                        case ExceptionDescriptions.SLOVAKIAN: return "Relácia nie je spojená so ¾iadnym prístrojom";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiunea nu este conectatã la dispozitiv";
                        default:
                            return "session is not connected to a device";
                    }
                case EFT_E_INVALID_REQUEST:
                    // 303 returns "the session cannot process the request". 807 uses related
                    // wording about the current state, and each is reached only by its exact
                    // number.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Sitzung kann die Anfrage nicht bearbeiten";
                        case ExceptionDescriptions.FRENCH: return "La requête ne peut pas être traitée durant cette session";
                        case ExceptionDescriptions.ITALIAN: return "Richiesta non valida";
                        case ExceptionDescriptions.POLISH: return "Brak mo¿liwo¶ci przetwarzania zapytania w tej sesji";
                        case ExceptionDescriptions.HUNGARIAN: return "Az ülés nem tudja feldolgozni a kérést";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljavna zahteva";
                        case ExceptionDescriptions.CROATIAN: return "Sjednica ne mo¾e obraditi upit";
                        case ExceptionDescriptions.CZECH: return "Relace momentálnì nemù¾e poptávku zpracovat";
                        case ExceptionDescriptions.SLOVAKIAN: return "Relácia nemô¾e spracova» dotaz";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiunea nu poate prelucra solicitarea";
                        default:
                            return "the session cannot process the request";
                    }
                case EFT_E_MISSING_AMOUNT:
                    // 304 is a missing amount parameter. A zero amount is the different code
                    // EFT_E_AMOUNT_ZERO (507) with its own texts; ErrorText never sees the amount,
                    // so the code alone picks which one is shown.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Fehlender Betragsparameter";
                        case ExceptionDescriptions.FRENCH: return "Le paramètre 'montant' n'a pas été specifié";
                        case ExceptionDescriptions.ITALIAN: return "Parametro 'importo' non specificato";
                        case ExceptionDescriptions.POLISH: return "Brak parametru kwoty";
                        case ExceptionDescriptions.HUNGARIAN: return "Hiányzó összegparaméter";
                        case ExceptionDescriptions.SLOVENIAN: return "Manjka parameter zneska";
                        case ExceptionDescriptions.CROATIAN: return "Nedostaje parametar iznosa";
                        case ExceptionDescriptions.CZECH: return "Chybìjící údaje o èástce";
                        case ExceptionDescriptions.SLOVAKIAN: return "Chýbajúci parameter èiastky";
                        case ExceptionDescriptions.ROMANIAN: return "Parametru sumã lipsã";
                        default:
                            return "missing amount parameter";
                    }
                case EFT_E_INVALID_ARGUMENTS:
                    // 305's English default begins "Invalid argument when calling up a session
                    // operation", with a capital letter, unlike most defaults here. Every returned
                    // text is exactly the literal written, with no case change applied.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige Argumente beim Aufruf einer Sitzungsoperation";
                        case ExceptionDescriptions.FRENCH: return "Arguments pas valables lors d'une opération de session";
                        case ExceptionDescriptions.ITALIAN: return "Argomenti non validi";
                        case ExceptionDescriptions.POLISH: return "Niepoprawne argumenty podczas wywo³ania operacji sesji";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen argumentumok az egyik ülésmûvelet felhívásakor";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljavni argumenti";
                        case ExceptionDescriptions.CROATIAN: return "Poni¹teni argumenti kod poziva operacije sjednice";
                        case ExceptionDescriptions.CZECH: return "Neplatné dùvody k výzvì k relaci";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatné argumenty pri inicializácii operácie relácie";
                        case ExceptionDescriptions.ROMANIAN: return "Argumente invalide";
                        default:
                            return "Invalid argument when calling up a session operation";
                    }
                case EFT_E_MESSAGE_IGNORED:
                    // 306 returns "message ignored" by default. Each of the ten languages has its
                    // own literal, and no language falls back to another language, only to this
                    // English default.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Nachricht wurde ignoriert";
                        case ExceptionDescriptions.FRENCH: return "Le message a été ignoré";
                        case ExceptionDescriptions.ITALIAN: return "Messaggio ignorato";
                        case ExceptionDescriptions.POLISH: return "Wiadomo¶æ zosta³a zignorowana";
                        case ExceptionDescriptions.HUNGARIAN: return "Az üzenet figyelmen kívül hagyva";
                        case ExceptionDescriptions.SLOVENIAN: return "Sporoèilo neupo¹tevano";
                        case ExceptionDescriptions.CROATIAN: return "Poruka je ignorirana";
                        case ExceptionDescriptions.CZECH: return "Zpráva byla ignorována";
                        case ExceptionDescriptions.SLOVAKIAN: return "Správa bola ignorovaná";
                        case ExceptionDescriptions.ROMANIAN: return "Mesajul a fost ignorat";
                        default:
                            return "message ignored";
                    }
                case EFT_E_INVALID_STATE:
                    // 307's English default reads "invalid session status". The ITALIAN literal
                    // goes further and names an 'open-request' command to send first, so in
                    // Italian the text carries more than the English does.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültiger Status";
                        case ExceptionDescriptions.FRENCH: return "Etat pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Stato sessione non valido, mandare prima il comando 'open-request'";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny status";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen státusz";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljaven postopek";
                        case ExceptionDescriptions.CROATIAN: return "Neva¾eæi status";
                        case ExceptionDescriptions.CZECH: return "Neplatný status";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatný stav";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiune invalidã, daþi mai întâi comanda 'iniþiere solicitare'";
                        default:
                            return "invalid session status";
                    }
                case EFT_E_UNSUPPORTED_DEVICE_COMMAND:
                    // 308 covers a device control command that is not supported. A device command
                    // that was accepted and then failed is the separate code 517, so the two cases
                    // give different advice.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Das angegebene Device-Control Kommando wird nicht unterstützt";
                        case ExceptionDescriptions.FRENCH: return "La commande de contrôle du dispositif indiquée n'est pas supportée";
                        case ExceptionDescriptions.ITALIAN: return "Comando non gestito dal dispositivo";
                        case ExceptionDescriptions.POLISH: return "Podane polecenie kontroli urz±dzenia jest nieobs³ugiwane";
                        case ExceptionDescriptions.HUNGARIAN: return "A megadott eszközvezérlési utasítás nem támogatott";
                        case ExceptionDescriptions.SLOVENIAN: return "Izvedba postopka ni podprta";
                        case ExceptionDescriptions.CROATIAN: return "Navedeni ureðaj za upravljanje nije podr¾an";
                        case ExceptionDescriptions.CZECH: return "Zadaný Device-Control pøíkaz nebyl akceptován";
                        case ExceptionDescriptions.SLOVAKIAN: return "Uvedený príkaz Device-Control sa nepodporuje";
                        case ExceptionDescriptions.ROMANIAN: return "Comanda nu poate fi susþinutã";
                        default:
                            return "unsupported device control command";
                    }
                /* eftPosDriverProcessException */
                case EFT_E_GENERIC_DRIVER_ERROR:
                    // 400 opens the driver-process run, with the English default "general driver
                    // error". Six of its localized literals, POLISH to SLOVAKIAN, are reused word
                    // for word by the 420 case, so editing them here does not change the 420
                    // texts.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Allgemeiner Treiberfehler";
                        case ExceptionDescriptions.FRENCH: return "Erreur générique du pilote";
                        case ExceptionDescriptions.ITALIAN: return "Errore generico del driver";
                        case ExceptionDescriptions.POLISH: return "Ogólny b³±d sterownika";
                        case ExceptionDescriptions.HUNGARIAN: return "Általános eszközmeghajtó hiba";
                        case ExceptionDescriptions.SLOVENIAN: return "Splo¹na napaka gonilnika";
                        case ExceptionDescriptions.CROATIAN: return "Opæa gre¹ka pogonskog ureðaja";
                        case ExceptionDescriptions.CZECH: return "V¹eobecná chyba v zadání";
                        case ExceptionDescriptions.SLOVAKIAN: return "V¹eobecná chyba ovládaèov";
                        case ExceptionDescriptions.ROMANIAN: return "Eroare generalã la driver";
                        default:
                            return "general driver error";
                    }
                case EFT_E_APPLICATION_TIMEOUT:
                    // 401 is the application-level timeout. The other timeouts have their own
                    // codes and texts: 101 for the data link, 411 for the ECR reply, 518 for the
                    // ICC command, 605 for the cardholder and 803 for the client session.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Zeitüberlauf auf Anwendungsebene";
                        case ExceptionDescriptions.FRENCH: return "Time-out au niveau de l'application";
                        case ExceptionDescriptions.ITALIAN: return "Timeout di applicazione";
                        case ExceptionDescriptions.POLISH: return "Przekroczenie czasu w warstwie aplikacji";
                        case ExceptionDescriptions.HUNGARIAN: return "Idõtúllépés az alkalmas szintjén";
                        case ExceptionDescriptions.SLOVENIAN: return "Povpra¹evanje prekinjeno";
                        case ExceptionDescriptions.CROATIAN: return "Vremenski prekid razina primjene";
                        case ExceptionDescriptions.CZECH: return "Pøekroèení èasu k transakci";
                        case ExceptionDescriptions.SLOVAKIAN: return "Uplynutie èasu na úrovni aplikácie";
                        case ExceptionDescriptions.ROMANIAN: return "Întrerupere aplicaþie";
                        default:
                            return "timeout on the application level";
                    }
                case EFT_E_RECORD_SIZE:
                    // 402 returns "invalid record size", and 403 right after it "invalid record".
                    // The two cases are told apart only by number, and their English defaults
                    // differ by the single word "size".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige Recordgrösse";
                        case ExceptionDescriptions.FRENCH: return "La dimension de l'enregistrement n'est pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Dimensione del record non valida";
                        case ExceptionDescriptions.POLISH: return "Niepoprawna wielko¶æ zbioru danych";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen rekordméret";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljavna velikost zapisa";
                        case ExceptionDescriptions.CROATIAN: return "Nevaljana velièina zapisa";
                        case ExceptionDescriptions.CZECH: return "Neplatná velikost záznamu";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatná veµkos» záznamu";
                        case ExceptionDescriptions.ROMANIAN: return "Dimensiune înregistrare invalidã";
                        default:
                            return "invalid record size";
                    }
                case EFT_E_INVALID_RECORD:
                    // 403 concerns the record itself rather than its size. Like every case here,
                    // it returns a literal for the listed languages and the English default for
                    // any other lang.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültiger Record";
                        case ExceptionDescriptions.FRENCH: return "Enregistrement pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Record non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny zbiór danych";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen rekord";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljaven zapis";
                        case ExceptionDescriptions.CROATIAN: return "Nevaljani zapis";
                        case ExceptionDescriptions.CZECH: return "Neplatná velikost";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatný záznam";
                        case ExceptionDescriptions.ROMANIAN: return "Înregistrare invalidã";
                        default:
                            return "invalid record";
                    }

                case EFT_E_NOT_ABORTED:
                    // 404 and 405 are opposites: "operation not aborted" against "operation
                    // aborted". Swapping the two constants would report the reverse outcome while
                    // still looking like a valid message.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Operation wurde nicht abgebrochen";
                        case ExceptionDescriptions.FRENCH: return "L'opération est encore en cours";
                        case ExceptionDescriptions.ITALIAN: return "Operazione non interrotta";
                        case ExceptionDescriptions.POLISH: return "Operacja nie zosta³a anulowana";
                        case ExceptionDescriptions.HUNGARIAN: return "A mûvelet nem szakadt meg";
                        case ExceptionDescriptions.SLOVENIAN: return "Postopek ni prekinjen";
                        case ExceptionDescriptions.CROATIAN: return "Operacija nije bila prekinuta";
                        case ExceptionDescriptions.CZECH: return "Výkon nebyl pøeru¹en";
                        case ExceptionDescriptions.SLOVAKIAN: return "Operácia nebola zru¹ená";
                        case ExceptionDescriptions.ROMANIAN: return "Operaþiunea nu a fost abandonatã";
                        default:
                            return "operation not aborted";
                    }
                case EFT_E_ABORTED:
                    // 405's default, "operation aborted", differs from 404's only by the missing
                    // word "not", so a test comparing these two texts has to check the whole
                    // string.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Operation wurde abgebrochen";
                        case ExceptionDescriptions.FRENCH: return "L'opération a été interrompue";
                        case ExceptionDescriptions.ITALIAN: return "Operazione interrotta";
                        case ExceptionDescriptions.POLISH: return "Operacja zosta³a anulowana";
                        case ExceptionDescriptions.HUNGARIAN: return "A mûvelet megszakadt";
                        case ExceptionDescriptions.SLOVENIAN: return "Postopek prekinjen";
                        case ExceptionDescriptions.CROATIAN: return "Operacija je bila prekinuta";
                        case ExceptionDescriptions.CZECH: return "Výkon byl pøeru¹en";
                        case ExceptionDescriptions.SLOVAKIAN: return "Operácia bola zru¹ená";
                        case ExceptionDescriptions.ROMANIAN: return "Operaþiunea a fost abandonatã";
                        default:
                            return "operation aborted";
                    }
                case EFT_E_INVALID_FORMAT:
                    // 406 "invalid format" is separate from 520 "invalid format in reply" and 702
                    // "format error". Each number selects its own literal set, and none of the
                    // three falls back to another.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültiges Format";
                        case ExceptionDescriptions.FRENCH: return "Format pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Formato non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny format";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen formátum";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaka pri povpra¹evanju";
                        case ExceptionDescriptions.CROATIAN: return "Neispravan oblik";
                        case ExceptionDescriptions.CZECH: return "Neplatný formát";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatný formát";
                        case ExceptionDescriptions.ROMANIAN: return "Format invalid";
                        default:
                            return "invalid format";
                    }
                case EFT_E_UNSUPPORTED_CURRENCY:
                    // 407 reports that the currency entered is not supported. No currency value
                    // reaches the method, so the text cannot say which currency was refused.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die angegebene Währung wird nicht unterstützt";
                        case ExceptionDescriptions.FRENCH: return "La devise indiquée n'est pas supportée";
                        case ExceptionDescriptions.ITALIAN: return "Valuta non supportata";
                        case ExceptionDescriptions.POLISH: return "Podana waluta nie jest obs³ugiwana";
                        case ExceptionDescriptions.HUNGARIAN: return "A megadott pénznem nem támogatott";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljavna valuta";
                        case ExceptionDescriptions.CROATIAN: return "Navedena valuta nije podr¾ana";
                        case ExceptionDescriptions.CZECH: return "Zadaná mìna nebyla akceptována";
                        case ExceptionDescriptions.SLOVAKIAN: return "Uvedená mena sa nepodporuje";
                        case ExceptionDescriptions.ROMANIAN: return "Moneda nu este susþinutã";
                        default:
                            return "currency entered is not supported";
                    }
                case EFT_E_DRIVER_BUSY:
                    // 408's default, "busy with another operation", names no subject, unlike 301
                    // and 801, whose texts name the session and the client session.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "mit anderer Operation beschäftigt";
                        case ExceptionDescriptions.FRENCH: return "Occupé par une autre application";
                        case ExceptionDescriptions.ITALIAN: return "Il driver è occupato con un'altra operazione";
                        case ExceptionDescriptions.POLISH: return "Jest zajêty wykonywaniem innej operacji";
                        case ExceptionDescriptions.HUNGARIAN: return "Másik mûvelettel elfoglalt";
                        case ExceptionDescriptions.SLOVENIAN: return "Stre¾nik zaseden";
                        case ExceptionDescriptions.CROATIAN: return "Bavi se s drugom operacijom";
                        case ExceptionDescriptions.CZECH: return "Zamìstnán jinými výkony";
                        case ExceptionDescriptions.SLOVAKIAN: return "zaneprázdnená s inou operáciou";
                        case ExceptionDescriptions.ROMANIAN: return "Ocupat cu altã operaþiune";
                        default:
                            return "busy with another operation";
                    }
                case EFT_E_JOURNAL_ACCESS:
                    // 409 returns "journal access failed". The method takes no detail about the
                    // access, so the text is the same whatever part of it failed.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Journalzugriff fehlgeschlagen";
                        case ExceptionDescriptions.FRENCH: return "L'accès au journal a échoué";
                        case ExceptionDescriptions.ITALIAN: return "Accesso al giornale fallito";
                        case ExceptionDescriptions.POLISH: return "Dostêp do dziennika nieudany";
                        case ExceptionDescriptions.HUNGARIAN: return "Naplóhozzáférés sikertelen";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaka pri poroèilu";
                        case ExceptionDescriptions.CROATIAN: return "Nije uspjeo pristup èasopisu";
                        case ExceptionDescriptions.CZECH: return "Chybné zadání k pøístupu na úèetní knihu";
                        case ExceptionDescriptions.SLOVAKIAN: return "Prístup ¾urnálu sa nepodaril";
                        case ExceptionDescriptions.ROMANIAN: return "Accesul la extrasul de cont eºuat";
                        default:
                            return "journal access failed";
                    }
                case EFT_E_CLOSE_SHIFT:
                    // 410 is an instruction, "close shift", while 504 and 607 report a state,
                    // "shift closed". The English uses the same two words in reverse order, so
                    // mixing up these constants gives text that reads naturally but says the
                    // opposite.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Schicht schliessen";
                        case ExceptionDescriptions.FRENCH: return "Fermer le tour";
                        case ExceptionDescriptions.ITALIAN: return "Chiudi il turno";
                        case ExceptionDescriptions.POLISH: return "Zamknij warstwê";
                        case ExceptionDescriptions.HUNGARIAN: return "Mûszak lezárása";
                        case ExceptionDescriptions.SLOVENIAN: return "Zakljuèite izmeno";
                        case ExceptionDescriptions.CROATIAN: return "Smjenu zatvoriti";
                        case ExceptionDescriptions.CZECH: return "Ukonèit sezení";
                        case ExceptionDescriptions.SLOVAKIAN: return "Smenu uzavrie»";
                        case ExceptionDescriptions.ROMANIAN: return "Închideþi sesiunea";
                        default:
                            return "close shift";
                    }
                case EFT_E_ECR_TIMEOUT:
                    // 411 has the longest English default in the method, a full sentence about the
                    // ECR system not replying in the given time. Nothing here shortens or wraps
                    // text, so the whole literal is returned.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Das ECR system hat eine Meldung innerhalb der vorgeschriebenen Zeit nicht beantwortet";
                        case ExceptionDescriptions.FRENCH: return "Le système ECR n'a pas répondu au message dans les délais";
                        case ExceptionDescriptions.ITALIAN: return "Il sistema ECR non ha riconosciuto un messaggio nel tempo previsto";
                        case ExceptionDescriptions.POLISH: return "System ECR nie odpowiedzia³ na komunikat w zadanym czasie";
                        case ExceptionDescriptions.HUNGARIAN: return "Az ECR rendszer az üzenetre nem válaszolt az elõírt idõn belül";
                        case ExceptionDescriptions.SLOVENIAN: return "Èasovna omejitev blagajne";
                        case ExceptionDescriptions.CROATIAN: return "ECR sustav nije dao odgovor za jednu poruku u predviðenom vremenu";
                        case ExceptionDescriptions.CZECH: return "ECR systém neodpovìdìl v pøedepsaném èase";
                        case ExceptionDescriptions.SLOVAKIAN: return "Systém ECR nezodpovedal hlásenie v priebehu predpísanej doby";
                        case ExceptionDescriptions.ROMANIAN: return "Sistemul ECR nu a rãspuns la un mesaj în timpul prevãzut";
                        default:
                            return "the ECR system did not reply to a message in the given time";
                    }
                case EFT_E_UNKNOWN_ERROR:
                    // 420 is built unlike every other case. GERMAN, FRENCH, ITALIAN and ROMANIAN
                    // have texts of their own; POLISH to SLOVAKIAN return the same literals as
                    // 400; a bare 12 and SPANISH share "general error"; every other lang gets
                    // "unknown error". Trace: ErrorText(420, ExceptionDescriptions.SPANISH)
                    // returns "general error".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Unbekannter Fehler";
                        case ExceptionDescriptions.FRENCH: return "Erreur générique";
                        case ExceptionDescriptions.ITALIAN: return "Errore generico";
                        case ExceptionDescriptions.POLISH: return "Ogólny b³±d sterownika";
                        case ExceptionDescriptions.HUNGARIAN: return "Általános eszközmeghajtó hiba";
                        case ExceptionDescriptions.SLOVENIAN: return "Splo¹na napaka gonilnika";
                        case ExceptionDescriptions.CROATIAN: return "Opæa gre¹ka pogonskog ureðaja";
                        case ExceptionDescriptions.CZECH: return "V¹eobecná chyba v zadání";
                        case ExceptionDescriptions.SLOVAKIAN: return "V¹eobecná chyba ovládaèov";
                        case ExceptionDescriptions.ROMANIAN: return "Eroare generalã";
                        // The bare 12 is matched as a lang value beside SPANISH. Because it is a
                        // literal rather than an ExceptionDescriptions constant, renumbering those
                        // constants never moves this label.
                        case 12:
                        case ExceptionDescriptions.SPANISH: return "general error";
                        default:
                            return "unknown error";
                    }
                /* eftPosException */
                case EFT_E_CLIENT_NOT_READY:
                    // 501 opens the terminal run with "customer not ready". 502 has no case, so
                    // the next code handled after this one is 503.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Kunde nicht bereit";
                        case ExceptionDescriptions.FRENCH: return "Client pas prêt";
                        case ExceptionDescriptions.ITALIAN: return "Utente non pronto";
                        case ExceptionDescriptions.POLISH: return "Klient nie jest gotowy";
                        case ExceptionDescriptions.HUNGARIAN: return "Az ügyfél nem áll készen";
                        case ExceptionDescriptions.SLOVENIAN: return "Stranka ni pripravljena";
                        case ExceptionDescriptions.CROATIAN: return "Klijent nije spreman";
                        case ExceptionDescriptions.CZECH: return "Zákazník není pøichystán";
                        case ExceptionDescriptions.SLOVAKIAN: return "Zákazník nepripravený";
                        case ExceptionDescriptions.ROMANIAN: return "Clientul nu este pregãtit";
                        default:
                            return "customer not ready";
                    }
                case EFT_E_CARD_REMOVED:
                    // 503 "card removed" is separate from 519, whose English default is "ICC no
                    // card", and from 505, which asks for the previous card to be removed.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Karte entfernt";
                        case ExceptionDescriptions.FRENCH: return "Carte retirée";
                        case ExceptionDescriptions.ITALIAN: return "Carta rimossa";
                        case ExceptionDescriptions.POLISH: return "Karta wyjêta";
                        case ExceptionDescriptions.HUNGARIAN: return "Kártya eltávolítva";
                        case ExceptionDescriptions.SLOVENIAN: return "Kartica odstranjena";
                        case ExceptionDescriptions.CROATIAN: return "Kartica je uklonjena";
                        case ExceptionDescriptions.CZECH: return "Karta odstranìna";
                        case ExceptionDescriptions.SLOVAKIAN: return "Karta odstránená";
                        case ExceptionDescriptions.ROMANIAN: return "Card îndepãrtat";
                        default:
                            return "card removed";
                    }
                case EFT_E_SHIFT_CLOSED:
                    // 504 uses the same English text as 607, "shift closed", and nearly the same
                    // localized literals. Because they are separate literals, an edit to one case
                    // is not copied to the other.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Schicht geschlossen";
                        case ExceptionDescriptions.FRENCH: return "Tour fermé";
                        case ExceptionDescriptions.ITALIAN: return "Turno chiuso";
                        case ExceptionDescriptions.POLISH: return "Warstwa zamkniêta";
                        case ExceptionDescriptions.HUNGARIAN: return "Mûszak lezárva";
                        case ExceptionDescriptions.SLOVENIAN: return "Izmena zakljuèena";
                        case ExceptionDescriptions.CROATIAN: return "Smjena je zatvorena";
                        case ExceptionDescriptions.CZECH: return "Sezení ukonèeno";
                        case ExceptionDescriptions.SLOVAKIAN: return "Smena uzavretá";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiune închisã";
                        default:
                            return "shift closed";
                    }

                case EFT_E_CARD_NOT_REMOVED:
                    // 505 is worded as an instruction to remove the previous card, unlike 503,
                    // which reports that a card was removed. The choice between them rests only on
                    // the code passed in.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "letzte Karte entfernen";
                        case ExceptionDescriptions.FRENCH: return "Retirer la dernière carte";
                        case ExceptionDescriptions.ITALIAN: return "Rimuovi la carta precedente";
                        case ExceptionDescriptions.POLISH: return "Wyjmij ostatni± kartê";
                        case ExceptionDescriptions.HUNGARIAN: return "Utolsó kártya eltávolítsa";
                        case ExceptionDescriptions.SLOVENIAN: return "Odstranite prej¹njo kartico";
                        case ExceptionDescriptions.CROATIAN: return "Zadnju karticu ukloniti";
                        case ExceptionDescriptions.CZECH: return "Odstranit poslední kartu";
                        case ExceptionDescriptions.SLOVAKIAN: return "poslednú kartu odstráni»";
                        case ExceptionDescriptions.ROMANIAN: return "Îndepãrtaþi cardul precedent";
                        default:
                            return "remove preceeding card";
                    }
                case EFT_E_TRY_LATER:
                    // 506 "try later" carries no wait time. The method has no parameter through
                    // which one could be supplied, so every language returns a fixed phrase.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Später versuchen";
                        case ExceptionDescriptions.FRENCH: return "Essayer plus tard";
                        case ExceptionDescriptions.ITALIAN: return "Riprovare più tardi";
                        case ExceptionDescriptions.POLISH: return "Spróbuj pó¼niej";
                        case ExceptionDescriptions.HUNGARIAN: return "Késõbbi próbálkozás";
                        case ExceptionDescriptions.SLOVENIAN: return "Poskusite kasneje";
                        case ExceptionDescriptions.CROATIAN: return "Kasnije poku¹ati";
                        case ExceptionDescriptions.CZECH: return "Zkusit pozdìji";
                        case ExceptionDescriptions.SLOVAKIAN: return "Skúste to neskôr";
                        case ExceptionDescriptions.ROMANIAN: return "Încercaþi mai târziu";
                        default:
                            return "try later";
                    }
                case EFT_E_AMOUNT_ZERO:
                    // 507 reports a zero amount, set apart from 304 for a missing amount. The
                    // method never sees the amount, so it cannot check this; it only renders the
                    // code it is given.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Betrag is null";
                        case ExceptionDescriptions.FRENCH: return "Le montant est zéro";
                        case ExceptionDescriptions.ITALIAN: return "L'importo è zero";
                        case ExceptionDescriptions.POLISH: return "Kwota wynosi zero";
                        case ExceptionDescriptions.HUNGARIAN: return "Az összeg nulla";
                        case ExceptionDescriptions.SLOVENIAN: return "Znesek niè";
                        case ExceptionDescriptions.CROATIAN: return "Iznos je ni¹tica";
                        case ExceptionDescriptions.CZECH: return "Èástka je na nule";
                        case ExceptionDescriptions.SLOVAKIAN: return "Èiastka je nulová";
                        case ExceptionDescriptions.ROMANIAN: return "Valoare zero";
                        default:
                            return "amount is zero";
                    }
                case EFT_E_NOT_ALLOWED:
                    // 508 "not allowed" is the broadest refusal among the terminal codes, and
                    // nothing in the text says what was refused.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Nicht erlaubt";
                        case ExceptionDescriptions.FRENCH: return "Pas permis";
                        case ExceptionDescriptions.ITALIAN: return "Non permesso";
                        case ExceptionDescriptions.POLISH: return "Niedozwolone";
                        case ExceptionDescriptions.HUNGARIAN: return "Nem megengedett";
                        case ExceptionDescriptions.SLOVENIAN: return "Ni dovoljeno";
                        case ExceptionDescriptions.CROATIAN: return "Nije dopu¹teno";
                        case ExceptionDescriptions.CZECH: return "Nedovoleno";
                        case ExceptionDescriptions.SLOVAKIAN: return "Nedovolené";
                        case ExceptionDescriptions.ROMANIAN: return "Nu este permis";
                        default:
                            return "not allowed";
                    }
                case EFT_E_WRONG_CASHIER:
                    // 509 to 512 form a run about wrong settings: cashier number, ECR ID, print
                    // mode and terminal, in that order by value. Each has its own inner switch,
                    // and none shares a literal with its neighbours.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige Kassierernummer";
                        case ExceptionDescriptions.FRENCH: return "Numéro de caissier pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Numero cassiere non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny numer kasjera";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen pénztáros-szám";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaèen blagajnik";
                        case ExceptionDescriptions.CROATIAN: return "Neispravan broj blagajnika";
                        case ExceptionDescriptions.CZECH: return "Neplatné èíslo pokladníka";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatné èíslo pokladníka";
                        case ExceptionDescriptions.ROMANIAN: return "Numãr identificare casier invalid";
                        default:
                            return "invalid cashier number";
                    }
                case EFT_E_WRONG_ECRID:
                    // 510's default is "invalid ECR ID". The ID itself is not passed in, so the
                    // text cannot show which value was rejected.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige ECR ID";
                        case ExceptionDescriptions.FRENCH: return "Numéro ECR pas valable";
                        case ExceptionDescriptions.ITALIAN: return "ID ECR non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny nr ident. ECR";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen ECR azonosító";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaèna ¹t. blagajne";
                        case ExceptionDescriptions.CROATIAN: return "Neispravan ECR id";
                        case ExceptionDescriptions.CZECH: return "Neplatná ECR identifikace";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatné ECR ID";
                        case ExceptionDescriptions.ROMANIAN: return "ID ECR invalid";
                        default:
                            return "invalid ECR ID";
                    }
                case EFT_E_WRONG_PRINTMODE:
                    // 511 concerns the print mode, the one code in the 509 to 512 run about output
                    // rather than about who or what is at the till. Its English default is
                    // "invalid print mode".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültiger Printmodus";
                        case ExceptionDescriptions.FRENCH: return "Mode d'impression pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Modo stampa non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny tryb drukowania";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen nyomtatási mód";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaèen naèin tiskanja";
                        case ExceptionDescriptions.CROATIAN: return "Neispravan naèin ¹tampanja";
                        case ExceptionDescriptions.CZECH: return "Neplatný Printmodus";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatný re¾im tlaèe";
                        case ExceptionDescriptions.ROMANIAN: return "Mod de printare invalid";
                        default:
                            return "invalid print mode";
                    }
                case EFT_E_WRONG_TERMINAL:
                    // 512 "invalid terminal" is separate from 521 "terminal is busy". The first
                    // rejects the terminal; the second only reports it as busy.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültiges Terminal";
                        case ExceptionDescriptions.FRENCH: return "Terminal pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Terminale non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny terminal";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen terminál";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaèen terminal";
                        case ExceptionDescriptions.CROATIAN: return "Neispravan terminal";
                        case ExceptionDescriptions.CZECH: return "Neplatný terminál";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatný terminál";
                        case ExceptionDescriptions.ROMANIAN: return "Terminal invalid";
                        default:
                            return "invalid terminal";
                    }
                case EFT_E_NEED_BALANCE:
                    // 513 asks for the daily closing to be carried out. Like 410 it is an
                    // instruction, but it names the day's closing rather than the shift.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Tagesabschluss ausführen";
                        case ExceptionDescriptions.FRENCH: return "Effectuer le bouclement journalier";
                        case ExceptionDescriptions.ITALIAN: return "Eseguire la chiusura giornaliera";
                        case ExceptionDescriptions.POLISH: return "Wykonaj zamkniêcie dnia";
                        case ExceptionDescriptions.HUNGARIAN: return "Napi zárás végrehajtása";
                        case ExceptionDescriptions.SLOVENIAN: return "Potrebna poravnava";
                        case ExceptionDescriptions.CROATIAN: return "Izvesti saldo";
                        case ExceptionDescriptions.CZECH: return "Provést denní uzávìrku";
                        case ExceptionDescriptions.SLOVAKIAN: return "Vykona» dennú uzávierku";
                        case ExceptionDescriptions.ROMANIAN: return "Este necesarã balanþa zilei";
                        default:
                            return "carry out daily closing";
                    }
                case EFT_E_REQUEST_FAILED:
                    // 514 "request failed" is the general terminal failure. 517 covers a failed
                    // control command and 600 a rejected authorization, each with texts of its
                    // own.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Anfrage fehlgeschlagen";
                        case ExceptionDescriptions.FRENCH: return "La requête a échoué";
                        case ExceptionDescriptions.ITALIAN: return "Richiesta fallita";
                        case ExceptionDescriptions.POLISH: return "Zapytanie nieudane";
                        case ExceptionDescriptions.HUNGARIAN: return "Lekérdezés sikertelen";
                        case ExceptionDescriptions.SLOVENIAN: return "Povpra¹evanje neuspe¹no";
                        case ExceptionDescriptions.CROATIAN: return "Nije uspjeo upit";
                        case ExceptionDescriptions.CZECH: return "Dotaz se nezdaøil";
                        case ExceptionDescriptions.SLOVAKIAN: return "Dotaz sa nepodaril";
                        case ExceptionDescriptions.ROMANIAN: return "Solicitare nereuºitã";
                        default:
                            return "request failed";
                    }
                case EFT_E_UNSUPPORTED_FUNCTION:
                    // 515 "function not supported" is separate from 818, "this feature is not
                    // implemented", and from 308, which is limited to device control commands.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Funktion wird nicht unterstützt";
                        case ExceptionDescriptions.FRENCH: return "Fonction pas supportée";
                        case ExceptionDescriptions.ITALIAN: return "Funzione non supportata";
                        case ExceptionDescriptions.POLISH: return "Funkcja nieobs³ugiwana";
                        case ExceptionDescriptions.HUNGARIAN: return "A funkció nem támogatott";
                        case ExceptionDescriptions.SLOVENIAN: return "Funkcija ni podprta";
                        case ExceptionDescriptions.CROATIAN: return "Funkcija nije podr¾ana";
                        case ExceptionDescriptions.CZECH: return "Funkce nejsou systémem podpoøeny";
                        case ExceptionDescriptions.SLOVAKIAN: return "Funkcia sa nepodporuje";
                        case ExceptionDescriptions.ROMANIAN: return "Funcþia nu este sprijinitã";
                        default:
                            return "function not supported";
                    }
                case EFT_E_AUTH_FILL_IN_VOUCHER_:
                    // 516's localized literals match 614's in every language except CROATIAN,
                    // where the word order differs. The two are separate literals, so an edit to
                    // one case does not reach the other.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Notbeleg ausfüllen";
                        case ExceptionDescriptions.FRENCH: return "Compléter le justificatif";
                        case ExceptionDescriptions.ITALIAN: return "Compilare il voucher";
                        case ExceptionDescriptions.POLISH: return "Wype³nij dowód awaryjny";
                        case ExceptionDescriptions.HUNGARIAN: return "Vészbizonylat kitöltése";
                        case ExceptionDescriptions.SLOVENIAN: return "Izpolnite kupon";
                        case ExceptionDescriptions.CROATIAN: return "Potvrdu za nu¾du ispuniti";
                        case ExceptionDescriptions.CZECH: return "Vyplnit nouzový doklad";
                        case ExceptionDescriptions.SLOVAKIAN: return "Núdzový doklad vyplni»";
                        case ExceptionDescriptions.ROMANIAN: return "Completaþi voucher-ul";
                        default:
                            return "fill in emergency slip";
                    }
                case EFT_E_DEVICE_COMMAND_FAILED:
                    // 517's default is "the control command entry has failed": a command that ran
                    // and failed, against 308 for one that is not supported at all.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Das angegebene Control Kommando ist fehlgeschlagen";
                        case ExceptionDescriptions.FRENCH: return "La commande de contrôle indiquée a échoué";
                        case ExceptionDescriptions.ITALIAN: return "Richiesta fallita";
                        case ExceptionDescriptions.POLISH: return "Podane polecenie kontrolne niepoprawne";
                        case ExceptionDescriptions.HUNGARIAN: return "A megadott ellenõrzõ parancs sikertelen";
                        case ExceptionDescriptions.SLOVENIAN: return "Krmilni ukaz ni uspel";
                        case ExceptionDescriptions.CROATIAN: return "Nije uspjeo navedeni kontrolni upravljaèki ureðaj";
                        case ExceptionDescriptions.CZECH: return "Zadané Control Kommando se nezdaøilo";
                        case ExceptionDescriptions.SLOVAKIAN: return "Uvedený príkaz Control sa nepodaril";
                        case ExceptionDescriptions.ROMANIAN: return "Comanda de control nereuºitã";
                        default:
                            return "the control command entry has failed";
                    }

                case EFT_E_ICC_TIMEOUT:
                    // 518 and 519 both concern the ICC, and both English defaults start with
                    // "ICC". 518 is the timeout of the ICC control command.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "ICC-Control Kommando Timeout";
                        case ExceptionDescriptions.FRENCH: return "Time-out commande contrôle ICC";
                        case ExceptionDescriptions.ITALIAN: return "ICC timeout";
                        case ExceptionDescriptions.POLISH: return "Przekroczenie czasu polecenia kontrolnego ICC";
                        case ExceptionDescriptions.HUNGARIAN: return "ICC-vezérlési utasítás idõtúllépés";
                        case ExceptionDescriptions.SLOVENIAN: return "ICC ukaz prekinjen";
                        case ExceptionDescriptions.CROATIAN: return "Vremenski prekid icc kontrolnog upravljaèkog ureðaja";
                        case ExceptionDescriptions.CZECH: return "ICC Kommando vypr¹ela doba";
                        case ExceptionDescriptions.SLOVAKIAN: return "ICC-Control príkaz Èasový limit";
                        case ExceptionDescriptions.ROMANIAN: return "Comanda ICC întreruptã";
                        default:
                            return "ICC control command timeout";
                    }

                case EFT_E_ICC_CARD_IS_REMOVED:
                    // 519's English default is "ICC no card" even though the constant name speaks
                    // of a removed card. What is returned is the literal, whatever the constant is
                    // called.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "ICC keine Karte";
                        case ExceptionDescriptions.FRENCH: return "ICC pas de carte";
                        case ExceptionDescriptions.ITALIAN: return "ICC carta rimossa";
                        case ExceptionDescriptions.POLISH: return "ICC - brak karty";
                        case ExceptionDescriptions.HUNGARIAN: return "ICC nincs kártya";
                        case ExceptionDescriptions.SLOVENIAN: return "ICC ni kartice";
                        case ExceptionDescriptions.CROATIAN: return "Icc nema kartice";
                        case ExceptionDescriptions.CZECH: return "ICC chybí karta";
                        case ExceptionDescriptions.SLOVAKIAN: return "ICC ¾iadna karta";
                        case ExceptionDescriptions.ROMANIAN: return "ICC lipsã card";
                        default:
                            return "ICC no card";
                    }

                case EFT_E_INVALID_FORMAT_TRM_REPLY:
                    // 520 flags a bad format in a reply. 406 is a general invalid format and 702 a
                    // format error, each returning its own literal set.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültiges Format in Reply";
                        case ExceptionDescriptions.FRENCH: return "Format de réponse incorrect";
                        case ExceptionDescriptions.ITALIAN: return "Formato non valido in reply";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny format w odpowiedzi";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen válasz-formátum";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaka formata v odgovoru";
                        case ExceptionDescriptions.CROATIAN: return "Neispravan oblik u odgovoru";
                        case ExceptionDescriptions.CZECH: return "Neplatný formát v Reply";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatný formát v odpovedi";
                        case ExceptionDescriptions.ROMANIAN: return "Format de rãspuns invalid";
                        default:
                            return "invalid format in reply";
                    }
                 
                case EFT_E_TRM_BUSY:
                    // 521 closes the terminal run. Codes 522 to 599 have no cases and return
                    // "unknown error".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Das Terminal ist beschäftigt";
                        case ExceptionDescriptions.FRENCH: return "Le terminal est occupé";
                        case ExceptionDescriptions.ITALIAN: return "Terminale occupato";
                        case ExceptionDescriptions.POLISH: return "Terminal jest zajêty";
                        case ExceptionDescriptions.HUNGARIAN: return "A terminál elfoglalt";
                        case ExceptionDescriptions.SLOVENIAN: return "Terminal zaseden";
                        case ExceptionDescriptions.CROATIAN: return "Terminal je zauzet";
                        case ExceptionDescriptions.CZECH: return "Terminál obsazen";
                        case ExceptionDescriptions.SLOVAKIAN: return "Terminál je zaneprázdnený";
                        case ExceptionDescriptions.ROMANIAN: return "Terminalul este ocupat";
                        default:
                            return "terminal is busy";
                    }
                /* eftPosHostException */
                case EFT_E_AUTH_FAILED:
                    // 600 opens the host run with the default "authorization rejected". 601 reads
                    // "authorization denied (simulation version)" and 620 "authorization denied",
                    // so the three refusals stay distinct in English.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Autorisation abgelehnt";
                        case ExceptionDescriptions.FRENCH: return "Autorisation refusée";
                        case ExceptionDescriptions.ITALIAN: return "Autorizzazione fallita";
                        case ExceptionDescriptions.POLISH: return "Autoryzacja odrzucona";
                        case ExceptionDescriptions.HUNGARIAN: return "Jóváhagyás elutasítva";
                        case ExceptionDescriptions.SLOVENIAN: return "Avtorizacija neuspe¹na";
                        case ExceptionDescriptions.CROATIAN: return "Autorizacija je odbijena";
                        case ExceptionDescriptions.CZECH: return "Autorizace zamítnuta";
                        case ExceptionDescriptions.SLOVAKIAN: return "Autorizácia zamietnutá";
                        case ExceptionDescriptions.ROMANIAN: return "Autorizare nereuºitã";
                        default:
                            return "authorization rejected";
                    }
                case EFT_E_AUTH_DENIED:
                    // Every 601 literal, in the ten languages and the default, carries a bracketed
                    // simulation marker, except the SLOVENIAN literal, which has no bracketed
                    // part.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Autorisation abgelehnt (Simulation Version)";
                        case ExceptionDescriptions.FRENCH: return "Autorisation refusée (version simulation)";
                        case ExceptionDescriptions.ITALIAN: return "Autorizazzione rifiutata (Simulation Version)";
                        case ExceptionDescriptions.POLISH: return "Autoryzacja odrzucona (symulacja wersji)";
                        case ExceptionDescriptions.HUNGARIAN: return "Jóváhagyás elutasítva (szimulációs verzió)";
                        case ExceptionDescriptions.SLOVENIAN: return "Avtorizacija zavrnjena";
                        case ExceptionDescriptions.CROATIAN: return "Autorizacija je odbijena (simultana verzija)";
                        case ExceptionDescriptions.CZECH: return "Autorizace zamítnuta (Simulation Version)";
                        case ExceptionDescriptions.SLOVAKIAN: return "Autorizácia zamietnutá (Simulácia Verzia)";
                        case ExceptionDescriptions.ROMANIAN: return "Autorizare respinsã (versiunea simulatã)";
                        default:
                            return "authorization denied (simulation version)";
                    }
                case EFT_E_AUTH_LIMIT_EXCEEDED:
                    // 602 "limit exceeded" is the general limit. 613 is the separate cash
                    // withdrawal limit, with its own texts.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Limite überschritten";
                        case ExceptionDescriptions.FRENCH: return "Limite dépassée";
                        case ExceptionDescriptions.ITALIAN: return "Limite superato";
                        case ExceptionDescriptions.POLISH: return "Przekroczono limity";
                        case ExceptionDescriptions.HUNGARIAN: return "Limitek túllépve";
                        case ExceptionDescriptions.SLOVENIAN: return "Omejitev prese¾ena";
                        case ExceptionDescriptions.CROATIAN: return "Limiti su prekoraèeni";
                        case ExceptionDescriptions.CZECH: return "Pøekroèení limitù";
                        case ExceptionDescriptions.SLOVAKIAN: return "Limity prekroèené";
                        case ExceptionDescriptions.ROMANIAN: return "Limitã depãºitã";
                        default:
                            return "limit exceeded";
                    }
                case EFT_E_AUTH_DOUBLE_OPERATION:
                    // 603 reports a duplicate operation. The method receives only the code, so the
                    // text cannot say which earlier operation this one duplicates.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Doppeloperation";
                        case ExceptionDescriptions.FRENCH: return "Opération double";
                        case ExceptionDescriptions.ITALIAN: return "Doppia operazione";
                        case ExceptionDescriptions.POLISH: return "Operacja podwójna";
                        case ExceptionDescriptions.HUNGARIAN: return "Dupla mûvelet";
                        case ExceptionDescriptions.SLOVENIAN: return "Dvojni postopek";
                        case ExceptionDescriptions.CROATIAN: return "Dvostruka operacija";
                        case ExceptionDescriptions.CZECH: return "Dvojitá operace";
                        case ExceptionDescriptions.SLOVAKIAN: return "Dvojitá operácia";
                        case ExceptionDescriptions.ROMANIAN: return "Operaþiune dublã";
                        default:
                            return "duplicate operation";
                    }
                case EFT_E_AUTH_CARDHOLDER_ABORT:
                    // 604 is the cardholder stopping the operation, "cardholder abort". 605, right
                    // after it, is the cardholder not acting in time.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Stopp des Kunden";
                        case ExceptionDescriptions.FRENCH: return "Interruption du client";
                        case ExceptionDescriptions.ITALIAN: return "Interruzione del titolare carta";
                        case ExceptionDescriptions.POLISH: return "Zatrzymanie klienta";
                        case ExceptionDescriptions.HUNGARIAN: return "Leállítás az ügyfél által";
                        case ExceptionDescriptions.SLOVENIAN: return "Èasovna omejitev imetnika kartice";
                        case ExceptionDescriptions.CROATIAN: return "Klijentov stop";
                        case ExceptionDescriptions.CZECH: return "Zastavení zákazníkem";
                        case ExceptionDescriptions.SLOVAKIAN: return "Stop zákazníkov";
                        case ExceptionDescriptions.ROMANIAN: return "Utilizator de card oprit";
                        default:
                            return "cardholder abort";
                    }
                case EFT_E_AUTH_CARDHOLDER_TIMEOUT:
                    // 605 "cardholder timeout" is one of six distinct timeout codes (101, 401,
                    // 411, 518, 605, 803), each with its own wording.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Timeout Kunde";
                        case ExceptionDescriptions.FRENCH: return "Time-out du client";
                        case ExceptionDescriptions.ITALIAN: return "Timeout del titolare carta";
                        case ExceptionDescriptions.POLISH: return "Przekroczenie czasu klienta";
                        case ExceptionDescriptions.HUNGARIAN: return "Ügyfél idõtúllépés";
                        case ExceptionDescriptions.SLOVENIAN: return "Prekinitev s strani imetnika kartice";
                        case ExceptionDescriptions.CROATIAN: return "Klijentov vremenski prekid";
                        case ExceptionDescriptions.CZECH: return "Time out zákazník";
                        case ExceptionDescriptions.SLOVAKIAN: return "Èasový limit Zákazník";
                        case ExceptionDescriptions.ROMANIAN: return "Utilizator de card întrerupt";
                        default:
                            return "cardholder timeout";
                    }
                case EFT_E_AUTH_REVERSAL_INVALID:
                    // 606 and 610 both end the English text by saying the annulation fails. 606
                    // puts it down to an invalid reference number, 610 to an unknown transaction.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige Referenznummer, Storno ungültig";
                        case ExceptionDescriptions.FRENCH: return "Numéro de référence pas valable, annulation impossible";
                        case ExceptionDescriptions.ITALIAN: return "Numero di riferimento non valido, storno non possibile";
                        case ExceptionDescriptions.POLISH: return "Niepoprawny nr referencyjny, storno niepoprawne";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen referenciaszám, sztornó érvénytelen";
                        case ExceptionDescriptions.SLOVENIAN: return "Razveljavitev neveljavna";
                        case ExceptionDescriptions.CROATIAN: return "Nevaljani referentni broj, nevaljan storno";
                        case ExceptionDescriptions.CZECH: return "Neplatné èíslo údajù, storno neplatné";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatné referenèné èíslo, storno neplatné";
                        case ExceptionDescriptions.ROMANIAN: return "Numãr de referinþã invalid, stornare invalidã";
                        default:
                            return "invalid reference number, annulation invalid";
                    }
                case EFT_E_AUTH_SHIFT_CLOSED:
                    // 607 returns "shift closed", the same English as 504. Callers that need to
                    // tell the two apart have to keep the code, because the text alone does not
                    // show it.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Schicht geschlossen";
                        case ExceptionDescriptions.FRENCH: return "Tour fermé";
                        case ExceptionDescriptions.ITALIAN: return "Turno chiuso";
                        case ExceptionDescriptions.POLISH: return "Warstwa zamkniêta";
                        case ExceptionDescriptions.HUNGARIAN: return "Mûszak lezárva";
                        case ExceptionDescriptions.SLOVENIAN: return "Izmena zakljuèena";
                        case ExceptionDescriptions.CROATIAN: return "Smjena je zatvoren";
                        case ExceptionDescriptions.CZECH: return "Sezení ukonèeno";
                        case ExceptionDescriptions.SLOVAKIAN: return "Smena uzavretá";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiune închisã";
                        default:
                            return "shift closed";
                    }
                case EFT_E_AUTH_UNKNOWN_TRANSACTION:
                    // 610 follows a gap: 608 and 609 have no case and reach "unknown error".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Unbekannte Transaktion, Storno ungültig";
                        case ExceptionDescriptions.FRENCH: return "Transaction inconnue, annulation impossible";
                        case ExceptionDescriptions.ITALIAN: return "Transazione sconosciuta, storno non possibile";
                        case ExceptionDescriptions.POLISH: return "Nieznana transakcja, storno niepoprawne";
                        case ExceptionDescriptions.HUNGARIAN: return "Ismeretlen tranzakció, sztornó érvénytelen";
                        case ExceptionDescriptions.SLOVENIAN: return "Neznana transakcija, razveljavitev neveljavna";
                        case ExceptionDescriptions.CROATIAN: return "Nepoznata transakcija, nevaljan storno";
                        case ExceptionDescriptions.CZECH: return "Neznámá transakce, storno neplatné";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neznáma transakcia, storno neplatné";
                        case ExceptionDescriptions.ROMANIAN: return "Tranzacþie necunoscutã, stornarea nu este posibilã";
                        default:
                            return "unknown transaction, annulation not possible";
                    }
                case EFT_E_AUTH_CASH_OR_OTHER_CARD:
                    // 611 to 617 are instructions or advice rather than states: pay another way,
                    // no cash withdrawal, cash limit reached, fill in a slip, confiscate the card,
                    // wait, or call the bank.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Bar bezahlen oder andere Karte";
                        case ExceptionDescriptions.FRENCH: return "Paiement comptant ou avec une autre carte";
                        case ExceptionDescriptions.ITALIAN: return "Pagare a contanti o con un'altra carta";
                        case ExceptionDescriptions.POLISH: return "Zap³aæ gotówk± lub inn± kart±";
                        case ExceptionDescriptions.HUNGARIAN: return "Készpénzes fizetés vagy másik kártya";
                        case ExceptionDescriptions.SLOVENIAN: return "Gotovina ali druga kartica";
                        case ExceptionDescriptions.CROATIAN: return "Platiti u gotovini ili druge kartice";
                        case ExceptionDescriptions.CZECH: return "Výplata v hotovosti, nebo jinou kartu";
                        case ExceptionDescriptions.SLOVAKIAN: return "Plati» v hotovosti alebo iná karta";
                        case ExceptionDescriptions.ROMANIAN: return "Achitaþi numerar sau utilizaþi alt card";
                        default:
                            return "pay with cash or other card";
                    }
                case EFT_E_AUTH_CASH_PICKUP_REFUSED:
                    // 612 refuses a cash withdrawal outright, while 613 refuses it only because
                    // the limit was passed.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Barbezug nicht möglich";
                        case ExceptionDescriptions.FRENCH: return "Retrait d'espèces impossible";
                        case ExceptionDescriptions.ITALIAN: return "Prelievo contanti non possibile";
                        case ExceptionDescriptions.POLISH: return "Pobranie gotówki niemo¿liwe";
                        case ExceptionDescriptions.HUNGARIAN: return "Készpénzes vásárlás nem lehetséges";
                        case ExceptionDescriptions.SLOVENIAN: return "Prevzem denarja zavrnjen";
                        case ExceptionDescriptions.CROATIAN: return "Podizanje gotovine nije moguæe";
                        case ExceptionDescriptions.CZECH: return "Výplata v hotovosti není mo¾ná";
                        case ExceptionDescriptions.SLOVAKIAN: return "Výber hotovosti nemo¾ný";
                        case ExceptionDescriptions.ROMANIAN: return "Retragere numerar refuzatã";
                        default:
                            return "cash withdrawal not possible";
                    }
                case EFT_E_AUTH_CASH_LIMIT_EXCEEDED:
                    // 613 is the cash counterpart of 602. Its default, "cash withdrawal limit
                    // exceeded", names the cash limit, whereas 602 names no particular limit.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Limite Barbezug überschritten";
                        case ExceptionDescriptions.FRENCH: return "Limite de retrait d'espèces dépassée";
                        case ExceptionDescriptions.ITALIAN: return "Limite prelievo superato";
                        case ExceptionDescriptions.POLISH: return "Przekroczono limit pobrania gotówki";
                        case ExceptionDescriptions.HUNGARIAN: return "Készpénzes vásárlás határértéke túllépve";
                        case ExceptionDescriptions.SLOVENIAN: return "Gotovinska omejitev prese¾ena";
                        case ExceptionDescriptions.CROATIAN: return "Prekoraèeni limiti za podizanje gotovine";
                        case ExceptionDescriptions.CZECH: return "Limity pro výplatu v hotovosti pøekroèeny";
                        case ExceptionDescriptions.SLOVAKIAN: return "Limity výberu hotovosti prekroèené";
                        case ExceptionDescriptions.ROMANIAN: return "Depãºire limitã numerar";
                        default:
                            return "cash withdrawal limit exceeded";
                    }
                case EFT_E_AUTH_FILL_IN_VOUCHER:
                    // 614 returns the same English text as 516, "fill in emergency slip". Which
                    // case runs depends only on whether 516 or 614 is passed.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Notbeleg ausfüllen";
                        case ExceptionDescriptions.FRENCH: return "Compléter le justificatif";
                        case ExceptionDescriptions.ITALIAN: return "Compilare il voucher";
                        case ExceptionDescriptions.POLISH: return "Wype³nij dowód awaryjny";
                        case ExceptionDescriptions.HUNGARIAN: return "Vészbizonylat kitöltése";
                        case ExceptionDescriptions.SLOVENIAN: return "Izpolnite kupon";
                        case ExceptionDescriptions.CROATIAN: return "Ispuniti potvrdu za nu¾du";
                        case ExceptionDescriptions.CZECH: return "Vyplnit nouzový doklad";
                        case ExceptionDescriptions.SLOVAKIAN: return "Núdzový doklad vyplni»";
                        case ExceptionDescriptions.ROMANIAN: return "Completaþi voucher-ul";
                        default:
                            return "fill in emergency slip";
                    }
                case EFT_E_AUTH_CARD_PICKUP:
                    // 615's default is "confiscate card", the reverse of 505, whose instruction is
                    // to remove the card.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Karte einziehen";
                        case ExceptionDescriptions.FRENCH: return "Retirer la carte";
                        case ExceptionDescriptions.ITALIAN: return "Ritirare la carta";
                        case ExceptionDescriptions.POLISH: return "W³ó¿ kartê";
                        case ExceptionDescriptions.HUNGARIAN: return "Kártya bevonása";
                        case ExceptionDescriptions.SLOVENIAN: return  "Vzemite kartico";
                        case ExceptionDescriptions.CROATIAN: return "Karticu uvuæi";
                        case ExceptionDescriptions.CZECH: return "Vtáhnout kartu";
                        case ExceptionDescriptions.SLOVAKIAN: return "Kartu vtiahnu»";
                        case ExceptionDescriptions.ROMANIAN: return "Ridicaþi cardul";
                        default:
                            return "confiscate card";
                    }
                case EFT_E_AUTH_WAIT:
                    // 616 "please wait" asks only for patience and gives no duration. Every
                    // language returns a fixed phrase.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Bitte warten";
                        case ExceptionDescriptions.FRENCH: return "Veuillez patienter s.v.p.";
                        case ExceptionDescriptions.ITALIAN: return "Attendere prego";
                        case ExceptionDescriptions.POLISH: return "Proszê czekaæ";
                        case ExceptionDescriptions.HUNGARIAN: return "Kérjük, várjon";
                        case ExceptionDescriptions.SLOVENIAN: return  "Prosimo poèakajte";
                        case ExceptionDescriptions.CROATIAN: return "Molimo èekajte";
                        case ExceptionDescriptions.CZECH: return "Prosím èekejte";
                        case ExceptionDescriptions.SLOVAKIAN: return "Èakajte prosím";
                        case ExceptionDescriptions.ROMANIAN: return "Va rugãm aºteptaþi";
                        default:
                            return "please wait";
                    }
                case EFT_E_AUTH_CONTACT_BANK:
                    // 617 "call bank" names no bank and no number, as the method has only the code
                    // to go on.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Bank anrufen";
                        case ExceptionDescriptions.FRENCH: return "Appeler la banque";
                        case ExceptionDescriptions.ITALIAN: return "Chiamare la banca";
                        case ExceptionDescriptions.POLISH: return "Zadzwoñ do banku";
                        case ExceptionDescriptions.HUNGARIAN: return "Bank felhívása";
                        case ExceptionDescriptions.SLOVENIAN: return  "Poklièite banko";
                        case ExceptionDescriptions.CROATIAN: return "Nazvati banku";
                        case ExceptionDescriptions.CZECH: return "Volat banku";
                        case ExceptionDescriptions.SLOVAKIAN: return "Banku zavola»";
                        case ExceptionDescriptions.ROMANIAN: return "Adresaþi-vã bãncii";
                        default:
                            return "call bank";
                    }
                case EFT_E_INVALID_TRACK_DATA:
                    // 618 labels only GERMAN, FRENCH, ITALIAN and SPANISH, so POLISH, HUNGARIAN,
                    // SLOVENIAN, CROATIAN, CZECH, SLOVAKIAN and ROMANIAN fall to the default.
                    // Trace: ErrorText(618, ExceptionDescriptions.POLISH) returns "invalid Track
                    // Data".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "ungültige Spurdaten";
                        case ExceptionDescriptions.FRENCH: return "données de la piste invalides";
                        case ExceptionDescriptions.ITALIAN: return "dati della traccia non validi";
                        // SPANISH has a literal only here and, beside a bare 12, in the 420 case.
                        // For every other code a SPANISH lang reaches the default and gets
                        // English.
                        case ExceptionDescriptions.SPANISH: return "datos no válidos de pista";
                        default:
                            return "invalid Track Data";
                    }

                case EFT_E_AUTH_DENIED_MSC:
                    // 620 follows a gap at 619, which returns "unknown error". Its default,
                    // "authorization denied", has none of the simulation marker that 601 carries.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Autorisation abgelehnt";
                        case ExceptionDescriptions.FRENCH: return "Autorisation refusée";
                        case ExceptionDescriptions.ITALIAN: return "Autorizazzione rifiutata";
                        case ExceptionDescriptions.POLISH: return "Autoryzacja odrzucona";
                        case ExceptionDescriptions.HUNGARIAN: return "Jóváhagyás elutasítva";
                        case ExceptionDescriptions.SLOVENIAN: return  "Avtorizacija zavrnjena";
                        case ExceptionDescriptions.CROATIAN: return "Autorizacija odbijena";
                        case ExceptionDescriptions.CZECH: return "Autorizace odmítnuta";
                        case ExceptionDescriptions.SLOVAKIAN: return "Autorizácia zamietnutá";
                        case ExceptionDescriptions.ROMANIAN: return "Autorizare refuzatã";
                        default:
                            return "authorization denied";
                    }
                /* eftPosDriverApiException */
                case EFT_E_FIELD_OUT_OF_BUFFER:
                    // 701's default is "invalid field width", although the constant name speaks of
                    // a field out of the buffer. 817 is the separate buffer overflow code.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige Feldbreite";
                        case ExceptionDescriptions.FRENCH: return "Dimension de champ incorrecte";
                        case ExceptionDescriptions.ITALIAN: return "Dimensione campo non valida";
                        case ExceptionDescriptions.POLISH: return "Niepoprawna szeroko¶æ pola";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen mezõszélesség";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljavno ¹tevilo polj";
                        case ExceptionDescriptions.CROATIAN: return "Nevaljana ¹irina polja";
                        case ExceptionDescriptions.CZECH: return "Neplatná ¹íøka políèka";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatná ¹írka poµa";
                        case ExceptionDescriptions.ROMANIAN: return "Câmp invalid";
                        default:
                            return "invalid field width";
                    }
                case EFT_E_FORMAT_ERROR:
                    // 702 "format error" ends the 7xx run. Codes 703 to 800 have no cases and get
                    // "unknown error".
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Formatfehler";
                        case ExceptionDescriptions.FRENCH: return "Erreur de format";
                        case ExceptionDescriptions.ITALIAN: return "Errore di formato";
                        case ExceptionDescriptions.POLISH: return "B³±d formatu";
                        case ExceptionDescriptions.HUNGARIAN: return "Formátumhiba";
                        case ExceptionDescriptions.SLOVENIAN: return "Napaka v formatu";
                        case ExceptionDescriptions.CROATIAN: return "Gre¹ka u obliku";
                        case ExceptionDescriptions.CZECH: return "Chybný formát";
                        case ExceptionDescriptions.SLOVAKIAN: return "Chyba formátu";
                        case ExceptionDescriptions.ROMANIAN: return "Eroare de format";
                        default:
                            return "format error";
                    }
                /* eftPosApiException */
                case EFT_E_CLIENT_SESSION_BUSY:
                    // 801 opens the 8xx run with a client session busy with another operation,
                    // separate from 301, whose text names only the session.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Anwendersitzung ist mit einer anderen Operation beschäftigt";
                        case ExceptionDescriptions.FRENCH: return "La session utilisateur est occupée par une autre opération";
                        case ExceptionDescriptions.ITALIAN: return "La sessione utente è occupata con un'altra operazione";
                        case ExceptionDescriptions.POLISH: return "W sesji u¿ytkownika wykonywana jest inna operacja";
                        case ExceptionDescriptions.HUNGARIAN: return "A felhasználói ülés egy másik mûvelettel foglalkozik";
                        case ExceptionDescriptions.SLOVENIAN: return "Client session busy";
                        case ExceptionDescriptions.CROATIAN: return "Sjednica korisnika bavi se s drugom operacijom";
                        case ExceptionDescriptions.CZECH: return "Sezení u¾ivatele se zabývá momentálnì jinýmy úkony";
                        case ExceptionDescriptions.SLOVAKIAN: return "Relácia u¾ívateµa je zaneprázdnená inou operáciou";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiunea client este ocupatã cu altã operaþiune";
                        default:
                            return "client session is busy with another operation";
                    }
                case EFT_E_EXCEPTION:
                    // 802 reports an application exception with localized texts. The final
                    // fallback is English only, so in any of the ten languages 802 and an unlisted
                    // code read differently.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ein Ausnahmefehler ist aufgetreten";
                        case ExceptionDescriptions.FRENCH: return "Erreur exceptionnelle";
                        case ExceptionDescriptions.ITALIAN: return "Si è verificata un'eccezione nell'applicazione";
                        case ExceptionDescriptions.POLISH: return "Wyst±pi³ b³±d";
                        case ExceptionDescriptions.HUNGARIAN: return "Kivételhiba lépett fel";
                        case ExceptionDescriptions.SLOVENIAN: return "Izjema aplikacije";
                        case ExceptionDescriptions.CROATIAN: return "Iznimna gre¹ka se dogodila";
                        case ExceptionDescriptions.CZECH: return "Projevila se vyjímeèná chyba";
                        case ExceptionDescriptions.SLOVAKIAN: return "Vyskytla sa výnimoèná chyba";
                        case ExceptionDescriptions.ROMANIAN: return "A apãrut o excepþie în aplicaþie";
                        default:
                            return "an application error has occured";
                    }
                case EFT_E_TIMEOUT:
                    // 803 is the client session timeout. Its English default names the client
                    // session, which separates it from 401's application-level timeout.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Timeout der Anwendersitzung";
                        case ExceptionDescriptions.FRENCH: return "Time-out de la session utilisateur";
                        case ExceptionDescriptions.ITALIAN: return "Timeout della sessione utente";
                        case ExceptionDescriptions.POLISH: return "Przekroczenie czasu sesji u¿ytkownika";
                        case ExceptionDescriptions.HUNGARIAN: return "Felhasználói ülés idõtúllépés";
                        case ExceptionDescriptions.SLOVENIAN: return "Client session timeout";
                        case ExceptionDescriptions.CROATIAN: return "Vremenski prekid sjednice korisnika";
                        case ExceptionDescriptions.CZECH: return "Doba pro provedení operace vypr¹ela";
                        case ExceptionDescriptions.SLOVAKIAN: return "Èasový limit relácie u¾ívateµa";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiune client întreruptã";
                        default:
                            return "client session timeout";
                    }
                case EFT_E_NOT_PREPARED:
                    // 804 says no transaction is currently prepared to be committed. 806 is the
                    // separate case where no operation is pending at all.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Es ist zurzeit keine Transaktion vorbereitet";
                        case ExceptionDescriptions.FRENCH: return "Aucune transaction n'est préparée actuellement";
                        case ExceptionDescriptions.ITALIAN: return "Non è presente alcuna transazione da confermare";
                        case ExceptionDescriptions.POLISH: return "W tej chwili brak przygotowanej transakcji";
                        case ExceptionDescriptions.HUNGARIAN: return "Jelenleg nincs elõkészített tranzakció";
                        case ExceptionDescriptions.SLOVENIAN: return "Transakcija ni pripravljena";
                        case ExceptionDescriptions.CROATIAN: return "Trenutno nije pripremljena nijedna transakcija";
                        case ExceptionDescriptions.CZECH: return "Momentálnì zádná transakce pøipravena";
                        case ExceptionDescriptions.SLOVAKIAN: return "Momentálne nie je pripravená ¾iadna transakcia";
                        case ExceptionDescriptions.ROMANIAN: return "În acest moment nu se pregãteºte nici o tranzacþie pentru efectuare";
                        default:
                            return "no transaction is currently prepared to be commited";
                    }
                case EFT_E_SOCKET_ERROR:
                    // 805 and 815 both concern the driver process: 805 a connection problem, 815 a
                    // failure to connect. The English defaults carry that difference.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Verbindungsproblem mit dem Treiberprozess";
                        case ExceptionDescriptions.FRENCH: return "Problème de connexion avec le processus pilote";
                        case ExceptionDescriptions.ITALIAN: return "Errore di connessione al processo Driver";
                        case ExceptionDescriptions.POLISH: return "Problem z po³±czeniem z procesem sterownika";
                        case ExceptionDescriptions.HUNGARIAN: return "Eszközmeghajtó folyamat csatlakozási hiba";
                        case ExceptionDescriptions.SLOVENIAN: return "Problem povezave s stre¾nikom";
                        case ExceptionDescriptions.CROATIAN: return "Problem u vezi s pogonskim procesom";
                        case ExceptionDescriptions.CZECH: return "Problem v ovládacím procesu";
                        case ExceptionDescriptions.SLOVAKIAN: return "Problém spojenia s procesom ovládaèov";
                        case ExceptionDescriptions.ROMANIAN: return "Probleme de conexiune cu serverul";
                        default:
                            return "connection problem with the driver process";
                    }

                case EFT_E_NO_OPERATION_PENDING:
                    // 806 "no operation is currently pending". Together with 804 and 807 it forms
                    // a run of refusals based on state, each with its own texts.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Es ist keine Operation hängig";
                        case ExceptionDescriptions.FRENCH: return "Pas d'opération en cours";
                        case ExceptionDescriptions.ITALIAN: return "Non ci sono operazioni in sospeso";
                        case ExceptionDescriptions.POLISH: return "W tej chwili brak oczekuj±cej operacji";
                        case ExceptionDescriptions.HUNGARIAN: return "Jelenleg nincs függõben lévõ mûvelet";
                        case ExceptionDescriptions.SLOVENIAN: return "Trenutno operacija ne poteka";
                        case ExceptionDescriptions.CROATIAN: return "Nema operacija u toku";
                        case ExceptionDescriptions.CZECH: return "Momentálnì ¾ádná transakce neprobíhá";
                        case ExceptionDescriptions.SLOVAKIAN: return "Tu nie je ¾iadna operácia po ruke";
                        case ExceptionDescriptions.ROMANIAN: return "Nu existã nici o operaþiune în aºteptare";
                        default:
                            return "no operation is currently pending";
                    }

                case EFT_E_STATE_UNEXPECTED:
                    // 807 reports a request not supported in the current state, whereas 303 says
                    // the session cannot process the request. Each is reached only by its exact
                    // code.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Anfrage ist in diesem Zustand nicht möglich";
                        case ExceptionDescriptions.FRENCH: return "La requête ne peut pas être executée actuellement";
                        case ExceptionDescriptions.ITALIAN: return "La richiesta non è supportata nello stato attuale";
                        case ExceptionDescriptions.POLISH: return "Zapytanie w tym stanie jest niemo¿liwe";
                        case ExceptionDescriptions.HUNGARIAN: return "A lekérdezés ebben az állapotban nem lehetséges";
                        case ExceptionDescriptions.SLOVENIAN: return "Zahtevki trenutno niso podprti";
                        case ExceptionDescriptions.CROATIAN: return "Upit nije moguæ u ovoj situaciji";
                        case ExceptionDescriptions.CZECH: return "Dotaz v tomto stavu není mo¾no provést";
                        case ExceptionDescriptions.SLOVAKIAN: return "Dotaz nie je mo¾ný v tomto stave";
                        case ExceptionDescriptions.ROMANIAN: return "În aceastã situaþie nu este posibilã solicitarea";
                        default:
                            return "request not supported in the current state";
                    }

                case EFT_E_OUT_OF_SINKS:
                    // 809 comes after the gap at 808. Its default, "no more sinks available", and
                    // 810's "invalid sink reference" both concern sinks: one runs out, the other
                    // is wrong.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Es sind keine weiteren Ereignisquellen verfügbar";
                        case ExceptionDescriptions.FRENCH: return "Aucune autre source d'événement n'est disponible";
                        case ExceptionDescriptions.ITALIAN: return "Non sono disponibili altri eventi";
                        case ExceptionDescriptions.POLISH: return "Brak innych ¼róde³ zdarzenia";
                        case ExceptionDescriptions.HUNGARIAN: return "Nem áll rendelkezésre további eseményforrás";
                        case ExceptionDescriptions.SLOVENIAN: return "Ni drugih virov";
                        case ExceptionDescriptions.CROATIAN: return "Nisu raspolo¾ivi dalji izvori dogaðaja";
                        case ExceptionDescriptions.CZECH: return "®ádné dal¹í prameny událostí pøístupné";
                        case ExceptionDescriptions.SLOVAKIAN: return "Tu nie sú k dispozícii ¾iadne ïal¹ie zdroje udalosti";
                        case ExceptionDescriptions.ROMANIAN: return "Nu sunt disponibile alte descreºteri";
                        default:
                            return "no more sinks available";
                    }
                case EFT_E_INVALID_SINK:
                    // 810 is the wrong-sink case. Like 809 it receives no sink value, so the text
                    // cannot name the reference that was rejected.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige Ereigniszielreferenz";
                        case ExceptionDescriptions.FRENCH: return "Référence du bloc récepteur pas valable";
                        case ExceptionDescriptions.ITALIAN: return "Riferimento eventi non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawne odniesienie do celu zdarzenia";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen eseménycél-hivatkozás";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljaven vir";
                        case ExceptionDescriptions.CROATIAN: return "Neispravna ciljna referencija dogaðaja";
                        case ExceptionDescriptions.CZECH: return "Neplatné reference o událostech";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatná cieµová referencia udalosti";
                        case ExceptionDescriptions.ROMANIAN: return "Referinþe de descreºtere invalide";
                        default:
                            return "invalid sink reference";
                    }
                case EFT_E_RECEIPT_UNAVAILABLE:
                    // 811 means no receipt data is available. The method gives only the message;
                    // it does not fetch or check receipt data.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Es sind keine Belegdaten verfügbar";
                        case ExceptionDescriptions.FRENCH: return "Les données relatives au justificatif ne sont pas disponibles";
                        case ExceptionDescriptions.ITALIAN: return "Dati della ricevuta non disponibili";
                        case ExceptionDescriptions.POLISH: return "Brak danych potwierdzenia";
                        case ExceptionDescriptions.HUNGARIAN: return "Nem állnak rendelkezésre bizonylat-adatok";
                        case ExceptionDescriptions.SLOVENIAN: return "Potrdilo ni na voljo";
                        case ExceptionDescriptions.CROATIAN: return "Nisu dostupni podaci potvrde";
                        case ExceptionDescriptions.CZECH: return "®ádná pøístupná data k úèetním dokladùm";
                        case ExceptionDescriptions.SLOVAKIAN: return "Tu nie sú k dispozícii ¾iadne údaje dokladu";
                        case ExceptionDescriptions.ROMANIAN: return "Nu sunt disponibile datele din chitanþã";
                        default:
                            return "no receipt data is available";
                    }
                case EFT_E_INVALID_ATTRIBUTE_REF:
                    // 812's default is "invalid attribute reference". Which attribute was meant is
                    // not passed in, so no language can name it.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Ungültige Attributreferenz";
                        case ExceptionDescriptions.FRENCH: return "Réferences attribut pas valables";
                        case ExceptionDescriptions.ITALIAN: return "Riferimento attributo non valido";
                        case ExceptionDescriptions.POLISH: return "Niepoprawne odniesienie atrybutu";
                        case ExceptionDescriptions.HUNGARIAN: return "Érvénytelen attribútum-hivatkozás";
                        case ExceptionDescriptions.SLOVENIAN: return "Neveljaven atribut";
                        case ExceptionDescriptions.CROATIAN: return "Neispravna referencija atributa";
                        case ExceptionDescriptions.CZECH: return "Neplatná Attributreferenze";
                        case ExceptionDescriptions.SLOVAKIAN: return "Neplatná referencia atribútu";
                        case ExceptionDescriptions.ROMANIAN: return "Atribut de referinþã invalid";
                        default:
                            return "invalid attribute reference";
                    }

                case EFT_E_NO_APPLICATION:
                    // 813 and 816 are a pair: no application information against no device
                    // information, each with its own literal set.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Es sind keine Anwendungsinformationen verfügbar";
                        case ExceptionDescriptions.FRENCH: return "Les informations sur l'application ne sont pas disponibles";
                        case ExceptionDescriptions.ITALIAN: return "Le informazioni sull'applicazione non sono disponibili";
                        case ExceptionDescriptions.POLISH: return "Brak informacji o aplikacji";
                        case ExceptionDescriptions.HUNGARIAN: return "Nem állnak rendelkezésre alkalmazási információk";
                        case ExceptionDescriptions.SLOVENIAN: return "Informacije o uporabi niso na voljo";
                        case ExceptionDescriptions.CROATIAN: return "Nisu dostupne korisnièke informacije";
                        case ExceptionDescriptions.CZECH: return "®ádné pøístupné u¾ivatelské informace pro zákazníka";
                        case ExceptionDescriptions.SLOVAKIAN: return "Nie sú k dispozícii ¾iadne informácie o aplikácii";
                        case ExceptionDescriptions.ROMANIAN: return "Nu sunt disponibile informaþii despre aplicaþie";
                        default:
                            return "no application information is available";
                    }

                case EFT_E_CLIENT_SOCKET_CLOSED:
                    // 814 "client session closed" differs from 805's connection problem: here the
                    // text says the session itself was closed.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Anwendersitzung wurde getrennt";
                        case ExceptionDescriptions.FRENCH: return "La session utilisateur a été interrompue";
                        case ExceptionDescriptions.ITALIAN: return "Connessione utente chiusa";
                        case ExceptionDescriptions.POLISH: return "Sesja u¿ytkownika zosta³a zakoñczona";
                        case ExceptionDescriptions.HUNGARIAN: return "A felhasználói ülés megszakadt";
                        case ExceptionDescriptions.SLOVENIAN: return "Prikljuèek za uporabnika zaprt";
                        case ExceptionDescriptions.CROATIAN: return "Korisnièka sjednica je iskopèana";
                        case ExceptionDescriptions.CZECH: return "U¾ivatelské sezení bylo pøeru¹eno";
                        case ExceptionDescriptions.SLOVAKIAN: return "Relácia u¾ívateµa bola odpojená";
                        case ExceptionDescriptions.ROMANIAN: return "Sesiune client închisã";
                        default:
                            return "client session closed";
                    }
                case EFT_E_CLIENT_NO_CONNECT:
                    // 815's default is "failed to connect to driver process". It is the only 8xx
                    // text about a connect attempt failing rather than an existing connection.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Die Verbindung zum Treiber-Prozess ist fehlgeschlagen";
                        case ExceptionDescriptions.FRENCH: return "Erreur de connexion au processus pilote";
                        case ExceptionDescriptions.ITALIAN: return "Errore di connessione utente al processo Driver";
                        case ExceptionDescriptions.POLISH: return "Po³±czenie z procesem sterownika nieudane";
                        case ExceptionDescriptions.HUNGARIAN: return "Az eszközmeghajtó-folyamathoz történõ csatlakozás sikertelen";
                        case ExceptionDescriptions.SLOVENIAN: return "Prikljuèitev na server neuspe¹na";
                        case ExceptionDescriptions.CROATIAN: return "Nije uspjela veza s pogonskim procesom";
                        case ExceptionDescriptions.CZECH: return "Spojení ovládacího procesu se nezdaøilo";
                        case ExceptionDescriptions.SLOVAKIAN: return "Spojenie k procesu ovládaèov sa nepodarilo";
                        case ExceptionDescriptions.ROMANIAN: return "Conectarea cu serverul nereuºitã";
                        default:
                            return "failed to connect to driver process";
                    }
                case EFT_E_NO_DEVICE:
                    // 816 says no device information is available. 201 is the separate code for no
                    // device being available at all.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Es sind keine Geräteinformationen verfügbar";
                        case ExceptionDescriptions.FRENCH: return "Les informations sur le dispositif ne sont pas disponibles";
                        case ExceptionDescriptions.ITALIAN: return "Le informazioni del dispositivo non sono disponibili";
                        case ExceptionDescriptions.POLISH: return "Brak informacji o urz±dzeniu";
                        case ExceptionDescriptions.HUNGARIAN: return "Nem állnak rendelkezésre eszköz-információk";
                        case ExceptionDescriptions.SLOVENIAN: return "Informacije o napravi niso na voljo";
                        case ExceptionDescriptions.CROATIAN: return "Nisu dostupne informacije o ureðaju";
                        case ExceptionDescriptions.CZECH: return "®ádné informace k zaøízení k dispozici";
                        case ExceptionDescriptions.SLOVAKIAN: return "Nie sú k dispozícii ¾iadne informácie o prístrojoch";
                        case ExceptionDescriptions.ROMANIAN: return "Nu sunt disponibile informaþii despre aparat";
                        default:
                            return "no device information is available";
                    }

                case EFT_E_BUFFER_OVERFLOW:
                    // 817's English default is "buffer overflow". The method sees no buffer or
                    // size, so every text is a fixed label.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Pufferüberlauf";
                        case ExceptionDescriptions.FRENCH: return "débordement de la mémoire tampon";
                        case ExceptionDescriptions.ITALIAN: return "Buffer overflow";
                        case ExceptionDescriptions.POLISH: return "Przepe³nienie bufora";
                        case ExceptionDescriptions.HUNGARIAN: return "Puffer túlcsordulás";
                        case ExceptionDescriptions.SLOVENIAN: return "Prekoraèitev medpomnilnika";
                        case ExceptionDescriptions.CROATIAN: return "Pretek meðuspremnika";
                        case ExceptionDescriptions.CZECH: return "Pøeplnìní vyrovnávací pamìti";
                        case ExceptionDescriptions.SLOVAKIAN: return "Preplnenie vyrovnávacej pamäte";
                        case ExceptionDescriptions.ROMANIAN: return "Depãºire tampon";
                        default:
                            return "buffer overflow";
                    }
                case EFT_E_NOT_IMPLEMENTED:
                    // 818 is the last case. After its inner switch, the outer switch has no
                    // default label, so any code not matched above goes on to the final return.
                    switch (lang)
                    {
                        case ExceptionDescriptions.GERMAN: return "Diese Funktion ist nicht implementiert";
                        case ExceptionDescriptions.FRENCH: return "Cette fonction n'est pas encore active";
                        case ExceptionDescriptions.ITALIAN: return "Questa funzione non è implementata";
                        case ExceptionDescriptions.POLISH: return "Ta funkcja nie jest zaimplementowana";
                        case ExceptionDescriptions.HUNGARIAN: return "A funkció nem implementált";
                        case ExceptionDescriptions.SLOVENIAN: return "Funkcija ni izvedena";
                        case ExceptionDescriptions.CROATIAN: return "Ova funkcija nije provedena";
                        case ExceptionDescriptions.CZECH: return "Tato funkce není implementována";
                        case ExceptionDescriptions.SLOVAKIAN: return "Táto funkcia nie je implementovaná";
                        case ExceptionDescriptions.ROMANIAN: return "Aceastã funcþie nu este implementatã";
                        default:
                            return "this feature is not implemented";
                    }
            }
            // Reached only when exceptionCode matches no case above, for example 502, 808, 999 or
            // a negative number. It ignores lang and returns English, unlike the 420 case, which
            // localizes.
            return "unknown error";
        }
    }
}
