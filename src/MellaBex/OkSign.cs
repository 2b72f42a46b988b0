/*
 * Wraps the e-signature service's REST calls for one PDF: upload the document bytes (read from
 * disk or from the FILES table), then upload a form description that places signature fields, and
 * remove the document again if the form step fails. Status checks first ask the service whether
 * the document still exists. If the service reports it is gone, a separate hook-info web service
 * is asked how many signatures were required and how many are valid. Every HTTP call goes through
 * CreateRequest, which sets the base address, timeout, JSON Accept type and authorization header.
 * Each operation comes twice: a blocking form with an out error parameter and an async form
 * returning a tuple. Shared state is limited to the language and database settings in Globals and
 * the database helper's LastError.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using static MellaBex.OkSign;

namespace MellaBex
{
    /// <summary>
    /// All public calls report failure as text, through an out parameter or a tuple element, rather
    /// than by throwing; only the FormHelper setters throw, at assignment time.
    /// </summary>
    public class OkSign
    {
        /// <summary>
        /// Returns the form-upload response, whose Result carries name, id and url entries, or null
        /// with error set. Flow: load the PDF bytes, POST them to document/upload, take the new
        /// document id from the response's Reason, POST the form description under that id, and
        /// remove the document again if the form step fails. timeOutSec applies to each HTTP
        /// request separately, so one run can take several times that long.
        /// </summary>
        public static OkSignResponse? UploadPdfForSignature(string fileName, FormDescriptor formDescriptor, string authorizationHeader, out string error, int timeOutSec = 10)
        {
            byte[] fileBytes;
            // Paths recognised by IsPathForSqlFileView are read from the FILES table instead of
            // the file system; every other path must exist on disk.
            if (!MercatorApi.Api.IsPathForSqlFileView(fileName))
            {
                // Read PDF bytes synchronously
                if (!File.Exists(fileName))
                {
                    error = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "File not found :", "Bestand niet gevonden :", "Fichier non trouvé :") + fileName;
                    return null;
                }
                // The whole file is loaded into memory because it is sent as one request body.
                fileBytes = File.ReadAllBytes(fileName);
            }
            else
            {
                // We cannot do asynchronous call since the following code is running on the sql server (it cannot be async)...
                MercatorApi.Api.LastError = "";
                // LastError is cleared just before the query so that a message left by an earlier
                // call is not taken as a failure of this one. The full name is split into a path
                // parameter and a file-name parameter, matching the two columns the query filters
                // on.
                object? rBytes = MercatorApi.Api.ZselectDirect(MercatorController.Globals.RepData, "select filecontent from FILES (NOLOCK) where (filepath=@filepath) and (filename=@filename)",
                    new MercatorApi.MercatorSqlParam("@filepath", MercatorApi.Api.AddBS(MercatorApi.Api.JustPath(fileName)), System.Data.SqlDbType.Char),
                    new MercatorApi.MercatorSqlParam("@filename", MercatorApi.Api.JustFName(fileName), System.Data.SqlDbType.Char));
                if (!string.IsNullOrEmpty(MercatorApi.Api.LastError))
                {
                    error = MercatorApi.Api.LastError;
                    return null;
                }
                // No error but no value means no row matched; this is reported with the same
                // localized not-found text as the disk branch.
                if (rBytes == null)
                {
                    error = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "File not found :", "Bestand niet gevonden :", "Fichier non trouvé :") + fileName;
                    return null;
                }
                fileBytes = (byte[]?)rBytes;
            }
            // The same variable is reused for the form and remove requests, but each step builds a
            // fresh request through CreateRequest.
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/upload", authorizationHeader, timeOutSec);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/pdf";
            OkSignResponse? r = httpWebRequest.PostData<OkSignResponse>(fileBytes, out string uploadError);
            if (!string.IsNullOrEmpty(uploadError))
            {
                // Errors are prefixed with the step name so the caller can tell an upload failure
                // from a form failure.
                error = "Upload : " + uploadError;
                return null;
            }
            // A failed reply can take two shapes, an errors list or a status other than OK with
            // the message in Reason; the errors list is checked first.
            if (r!.errors != null)
            {
                error = "Upload : " + string.Join("\r\n", r!.errors);
                return null;
            }
            if (r!.Status != "OK")
            {
                error = "Upload : " + r!.Reason;
                return null;
            }
            // Helpers become Fields and SignersInfo only when some are present, so a descriptor
            // whose Fields were filled by hand is sent unchanged. The helpers list is not cleared,
            // so passing the same descriptor again appends a second set of fields with the same
            // names.
            if (formDescriptor.FormHelpers.Any())
                formDescriptor.PopulateFromHelpers();
            httpWebRequest = CreateRequest("formdesc/upload", authorizationHeader, timeOutSec);
            // After a successful upload, Reason holds the new document id, which ties the form
            // description to that document.
            httpWebRequest.Headers.Add("x-oksign-docid", r.Reason);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json; charset=utf-8";
            // JsonResultUpdateUploadForm is passed as a rewrite of the response text, so the form
            // endpoint's reason key lands in errors or Result.
            OkSignResponse? r2 = httpWebRequest.PostData<OkSignResponse>(MercatorApi.Api.JsonConvertSerializeObject(formDescriptor, true), JsonResultUpdateUploadForm, out string formError);
            if (string.IsNullOrEmpty(formError))
            {
                if (r2!.errors != null)
                    formError = string.Join("\r\n", r2.errors);
                else if (r2.Status != "OK")
                    formError = string.IsNullOrEmpty(r2.Reason) ? "Status : " + r2.Status : r2.Reason;
            }
            // When the form cannot be attached, the uploaded document is removed so that no
            // document without fields stays on the service. The outcome of that removal is not
            // reported; the caller only sees the form error.
            if (formError != null)
            {
                httpWebRequest = CreateRequest("document/remove", authorizationHeader, timeOutSec);
                httpWebRequest.Headers.Add("x-oksign-docid", r.Reason);
                OkSignResponse? rRemove = httpWebRequest.DeleteData<OkSignResponse>(out string formErrorRemove);
                error = formError!;
                return null;
            }
            // A null error together with a non-null response signals success.
            error = null;
            return r2!;
        }
        /// <summary>
        /// Renames the reason key according to the status so that one response class fits both
        /// outcomes. Example: {"status": "FAILED", "reason": [...]} becomes {"status": "FAILED",
        /// "errors": [...]} and fills errors; with status OK the key becomes "result" and fills
        /// Result. The match needs exactly one space after the colon; any other spacing returns the
        /// text unchanged.
        /// </summary>
        private static string JsonResultUpdateUploadForm(string jsonResult)
        {
            if (jsonResult.Contains("\"status\": \"FAILED\""))
                return jsonResult.Replace("\"reason\":", "\"errors\":");
            else if (jsonResult.Contains("\"status\": \"OK\""))
                return jsonResult.Replace("\"reason\":", "\"result\":");
            else
                return jsonResult;
        }
        /// <summary>
        /// Deletes the document on the service. Returns true only when the call went through, the
        /// status is OK and Reason is empty. Otherwise error holds the transport error or Reason,
        /// which can be null when the status is not OK but no reason was sent.
        /// </summary>
        public static bool Remove(string docId, string authorizationHeader, out string? error, int timeOutSec = 10)
        {
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/remove", authorizationHeader, timeOutSec);
            httpWebRequest.Headers.Add("x-oksign-docid", docId);
            OkSignResponse? r = httpWebRequest.DeleteData<OkSignResponse>(out error);
            if (!string.IsNullOrEmpty(error)) return false;
            if (r!.Status != "OK" || !string.IsNullOrEmpty(r.Reason!))
            {
                error = r.Reason;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the service's file information for the document, or null with error set. For a
        /// missing document the service's Reason ends up in error, and DocumentStatus relies on
        /// that text starting with "No document found".
        /// </summary>
        public static OkSignResponse.FileInfoDescriptor? DocumentExists(string docId, string authorizationHeader, out string? error, int timeOutSec = 10)
        {
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/exists", authorizationHeader, timeOutSec);
            httpWebRequest.Headers.Add("x-oksign-docid", docId);
            OkSignResponse? r = httpWebRequest.GetData<OkSignResponse>(JsonResultUpdateDocumentExists, out error);
            if (!string.IsNullOrEmpty(error)) return null;
            if (r!.Status != "OK" || !string.IsNullOrEmpty(r.Reason!))
            {
                error = r.Reason;
                return null;
            }
            return r.FileInfo;
        }
        /// <summary>
        /// On OK the reason key is renamed to fileinfo, so its object fills FileInfo and Reason
        /// stays empty. That is what lets DocumentExists treat any non-empty Reason as a failure.
        /// Failed replies keep reason as the error text.
        /// </summary>
        private static string JsonResultUpdateDocumentExists(string jsonResult)
        {
            if (jsonResult.Contains("\"status\": \"OK\""))
                return jsonResult.Replace("\"reason\":", "\"fileinfo\":");
            else
                return jsonResult;
        }
        /// <summary>
        /// Downloads the document as PDF bytes; Accept is switched from JSON to PDF after
        /// CreateRequest has set it. On failure it returns null with error set, despite the
        /// non-nullable return type.
        /// </summary>
        public static byte[] DocumentRetrieve(string docId, string authorizationHeader, out string? error, int timeOutSec = 10)
        {
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/retrieve", authorizationHeader, timeOutSec);
            httpWebRequest.Accept = "application/pdf";
            httpWebRequest.Headers.Add("x-oksign-docid", docId);
            ValreZo.BytesContainer? r = httpWebRequest.GetData<ValreZo.BytesContainer>(JsonResultUpdateDocumentExists, out error);
            if (!string.IsNullOrEmpty(error)) return null!;
            byte[]? bytes = r!.Bytes;
            return bytes!;
        }
        /// <summary>
        /// Outcome of a status check: a localized message for display, plus the signed document's
        /// id when the hook service returns one.
        /// </summary>
        public class DocumentStatusRet
        {
            public string? Message { get; internal set; }
            public string? SignedDocId { get; internal set; }
        }
        /// <summary>
        /// Combines two sources. If the service still has the document, its status decides the
        /// message: Active means awaiting signature, and any other value, Signed included, gives
        /// the undefined-status message. If the service answers with a "No document found" error,
        /// the hook-info web service is asked for signature counts instead. Any other error from
        /// the existence check ends the call.
        /// </summary>
        public static DocumentStatusRet? DocumentStatus(string docId, string authorizationHeader, out string? error, int timeOutSec = 10)
        {
            OkSignResponse.FileInfoDescriptor? fileInfo = DocumentExists(docId, authorizationHeader, out error, timeOutSec);
            if (!string.IsNullOrEmpty(error) && !error.StartsWith("No document found")) return null;
            if (string.IsNullOrEmpty(error))
            {
                if (fileInfo!.StatusLib == OkSignResponse.FileInfoDescriptor.StatusEnum.Active)
                    return new DocumentStatusRet() { Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Awaiting signature.", "In afwachting van handtekening.", "En attente de signature.") };
                else
                    return new DocumentStatusRet() { Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Undefined status.", "Ongedefinieerde status.", "Statut indéterminable.")};
            }
            // The expected not-found error is cleared so it does not reach the caller.
            error = null;
            // The hook service is queried by source document id and by an account number taken
            // from the authorization header, with ';' prefixed before extraction.
            GetOkSignHookInfoDescriptor getOkSignHookInfoDescriptor = new GetOkSignHookInfoDescriptor
            {
                SourceDocId = docId,
                AccountNbr = MercatorApi.Api.ValSafeInt(MercatorApi.Api.StrExtract(";" + authorizationHeader, ";", ";"))
            };
            // A blocking call, matching this method's contract. A null reply means the call itself
            // failed, and the helper's last error text is returned.
            OkSignHookInfoDescriptor? r2 = MercatorController.xFunctions.xCallWebServiceSync<OkSignHookInfoDescriptor>(
                "https://restapi.vendor.example/api/OkSignHookInfo", getOkSignHookInfoDescriptor, timeOutSec);
            if (r2 == null)
            {
                error = MercatorController.xFunctions.xCallWebServiceLastError;
                return null;
            }
            if (!string.IsNullOrEmpty(r2.Error))
            {
                error = r2.Error;
                return null;
            }
            // NotFound is a normal outcome here, not an error, so error stays null.
            if (r2.NotFound)
                return new DocumentStatusRet()
                {
                    Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Document not found !", "Document niet gevonden !", "Document non trouvé !")
                };
            // The document counts as fully signed when valid signatures reach the required count.
            // Example: required 3 and valid 2 gives the partial message with both counts on
            // indented lines; required 3 and valid 3 gives the all-parties message. Both cases
            // pass SignedDocId through.
            if (r2.NbrOfSigaturesValid >= r2.NbrOfSigaturesRequired)
                return new DocumentStatusRet()
                {
                    SignedDocId = r2.SignedDocId,
                    Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Document signed by all parties.", "Document door alle partijen ondertekend.", "Document signé par toutes les parties.")
                };
            else
                return new DocumentStatusRet()
                {
                    SignedDocId = r2.SignedDocId,
                    Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Document is partially signed.", "Document is gedeeltelijk ondertekend.", "Document partiellement signé.") + "\r\n    " +
                        MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, "Number of required signatures: ", "Aantal vereiste handtekeningen: ", "Nombre de signatures attendues : ") +
                        r2.NbrOfSigaturesRequired.ToString() + ".\r\n    " +
                        MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, "Number of valid signatures: ", "Aantal geldige handtekeningen: ", "Nombre de signatures valides : ") +
                        r2.NbrOfSigaturesValid.ToString() + "."
                };
        }
        /// <summary>
        /// Builds a request for one REST command under the service's v1 base address. The timeout
        /// is given in seconds and multiplied by 1000, so 10 becomes 10000. Callers add the docid
        /// header and the method themselves; Accept defaults to JSON and DocumentRetrieve overrides
        /// it.
        /// </summary>
        private static DalsaTia.HttpClient CreateRequest(string cmd, string authorizationHeader, int timeOutSec)
        {
            DalsaTia.HttpClient httpWebRequest = DalsaTia.HttpClient.Create("https://www.oksign.be/services/rest/v1/" + cmd);
            httpWebRequest.Timeout = timeOutSec * 1000;
            httpWebRequest.Accept = "application/json; charset=utf-8";
            httpWebRequest.Headers.Add("x-oksign-authorization", authorizationHeader);
            return httpWebRequest;
        }
        // -----------------------Versions Asynchrones------------------------------------------------
        public static async Task<(OkSignResponse? r, string? error)> UploadPdfForSignatureAsync(string fileName, FormDescriptor formDescriptor, string authorizationHeader,
            int timeOutSec = 10, CancellationTokenSource? cancellationTokenSource = null)
        {
            // Async twin of UploadPdfForSignature that returns (response, error) instead of using
            // an out parameter. It also watches the optional cancellation source: the file read
            // gets its token, and the source is checked after loading the bytes and after the
            // document upload. Form errors are prefixed with "Form : ".
            byte[] fileBytes;
            if (!MercatorApi.Api.IsPathForSqlFileView(fileName))
            {
                // Read PDF bytes
                if (!File.Exists(fileName))
                    return (null, 
                        MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "File not found :", "Bestand niet gevonden :", "Fichier non trouvé :") + fileName);
                // Read failures, a cancelled read included, are caught and returned with the file
                // name rather than thrown.
                try
                {
                    fileBytes = await Task.Run(() => File.ReadAllBytes(fileName), cancellationTokenSource?.Token ?? CancellationToken.None);
                }
                catch (Exception ex)
                {
                    return (null, fileName + " : " + ex.Message);
                }
            }
            else
            {
                // Runs the same FILES query as the blocking path but awaits it; errors come back
                // in the result object instead of through LastError.
                MercatorApi.RetZselectDirectAsync rBytes = await MercatorApi.Api.ZselectDirectAsync(MercatorController.Globals.RepData,
                    "select filecontent from FILES (NOLOCK) where (filepath=@filepath) and (filename=@filename)",
                    new MercatorApi.MercatorSqlParam("@filepath", MercatorApi.Api.AddBS(MercatorApi.Api.JustPath(fileName)), System.Data.SqlDbType.Char),
                    new MercatorApi.MercatorSqlParam("@filename", MercatorApi.Api.JustFName(fileName), System.Data.SqlDbType.Char),
                    cancellationTokenSource: cancellationTokenSource);
                if (!string.IsNullOrEmpty(rBytes.Error))
                    return (null, rBytes.Error);
                if (rBytes.Result == null)
                    return (null,
                        MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "File not found :", "Bestand niet gevonden :", "Fichier non trouvé :") + fileName);
                fileBytes = (byte[])rBytes.Result!;
            }
            // This check comes before any request, so a cancelled call has sent nothing to the
            // service.
            if (cancellationTokenSource != null && (cancellationTokenSource.IsCancellationRequested || cancellationTokenSource.Token.IsCancellationRequested))
                return (null, MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, 
                    "The operation has been cancelled!", "De operatie werd geannuleerd!", "L'opération a été annulée !"));
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/upload", authorizationHeader, timeOutSec);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/pdf";
            (OkSignResponse? Result, string? Error) r = await httpWebRequest.PostDataAsync<OkSignResponse>(fileBytes);
            if (!string.IsNullOrEmpty(r.Error))
                return (null, "Upload : " + r.Error);
            OkSignResponse? okSignResponse = r.Result;
            if (okSignResponse!.errors != null)
                return (null, "Upload : " + string.Join("\r\n", okSignResponse!.errors));
            if (okSignResponse!.Status != "OK")
                return (null, "Upload : " + okSignResponse!.Reason);
            // This check comes after the document already exists on the service and before the
            // form is sent.
            if (cancellationTokenSource != null && (cancellationTokenSource.IsCancellationRequested || cancellationTokenSource.Token.IsCancellationRequested))
                return (null, MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue,
                    "The operation has been cancelled!", "De operatie werd geannuleerd!", "L'opération a été annulée !"));
            if (formDescriptor.FormHelpers.Any())
                formDescriptor.PopulateFromHelpers();
            httpWebRequest = CreateRequest("formdesc/upload", authorizationHeader, timeOutSec);
            httpWebRequest.Headers.Add("x-oksign-docid", okSignResponse.Reason);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json; charset=utf-8";
            // Uses the same response-text rewrite as the blocking path.
            r = await httpWebRequest.PostDataAsync<OkSignResponse>(MercatorApi.Api.JsonConvertSerializeObject(formDescriptor, true), JsonResultUpdateUploadForm);
            string? formError = r.Error;
            OkSignResponse? r2 = r.Result;
            if (string.IsNullOrEmpty(formError))
            {
                if (r2!.errors != null)
                    formError = string.Join("\r\n", r2.errors);
                else if (r2.Status != "OK")
                    formError = r2.Reason;
            }
            // Same rollback as the blocking version; the removal result is awaited but not
            // inspected.
            if (formError != null)
            {
                httpWebRequest = CreateRequest("document/remove", authorizationHeader, timeOutSec);
                httpWebRequest.Headers.Add("x-oksign-docid", okSignResponse.Reason);
                (OkSignResponse? Result, string? Error) rRemove = await httpWebRequest.DeleteDataAsync<OkSignResponse>();
                return (null, "Form : " + formError!);
            }
            return (r2, null);
        }
        /// <summary>
        /// Async twin of Remove. Removed is true only for status OK with an empty Reason. Error
        /// carries Reason when it is non-empty, so a status other than OK with no reason yields
        /// (false, null).
        /// </summary>
        public static async Task<(bool Removed, string? Error)> RemoveAsync(string docId, string authorizationHeader,
            int timeOutSec = 10)
        {
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/remove", authorizationHeader, timeOutSec);
            httpWebRequest.Headers.Add("x-oksign-docid", docId);
            (OkSignResponse? Result, string? Error) r  = await httpWebRequest.DeleteDataAsync<OkSignResponse>();
            if (!string.IsNullOrEmpty(r.Error))
                return (false, r.Error);
            return (r.Result!.Status == "OK" && string.IsNullOrEmpty(r.Result.Reason!), 
                string.IsNullOrEmpty(r.Result.Reason) ? null : r.Result.Reason);
        }
        /// <summary>
        /// Async twin of DocumentExists, returning FileInfo or the failure text.
        /// </summary>
        public static async Task<(OkSignResponse.FileInfoDescriptor? fileInfo, string? error)> DocumentExistsAsync(string docId,
                string authorizationHeader, int timeOutSec = 10)
        {
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/exists", authorizationHeader, timeOutSec);
            httpWebRequest.Headers.Add("x-oksign-docid", docId);
            (OkSignResponse? Result, string? Error) r = 
                await httpWebRequest.GetDataAsync<OkSignResponse>(JsonResultUpdateDocumentExists);
            if (!string.IsNullOrEmpty(r.Error))
                return (null, r.Error);
            OkSignResponse? okSignResponse = r.Result;
            if (okSignResponse!.Status != "OK" || !string.IsNullOrEmpty(okSignResponse!.Reason))
                return (null, okSignResponse!.Reason);
            return (okSignResponse.FileInfo, null);
        }
        /// <summary>
        /// Async twin of DocumentRetrieve; on success the tuple holds the downloaded bytes and a
        /// null error.
        /// </summary>
        public static async Task<(byte[]? fileBytes, string? error)> DocumentRetrieveAsync(string docId, string authorizationHeader, 
                int timeOutSec = 10)
        {
            DalsaTia.HttpClient httpWebRequest = CreateRequest("document/retrieve", authorizationHeader, timeOutSec);
            httpWebRequest.Accept = "application/pdf";
            httpWebRequest.Headers.Add("x-oksign-docid", docId);
            (ValreZo.BytesContainer? Result, string? Error) r = 
                await httpWebRequest.GetDataAsync<ValreZo.BytesContainer>(JsonResultUpdateDocumentExists);
            if (!string.IsNullOrEmpty(r.Error))
                return (null, r.Error);
            return (r.Result!.Bytes, null);
        }
        /// <summary>
        /// Async twin of DocumentStatus with the same decision order. The expected not-found error
        /// never reaches the caller because every later return sets Error to null or to a fresh
        /// message.
        /// </summary>
        public static async Task<(DocumentStatusRet? DocumentStatusRet, string? Error)> DocumentStatusAsync(string docId,
               string authorizationHeader, int timeOutSec = 10)
        {
            // Vérifie si le document existe même s'il est signé par toutes les parties (sinon l'api hook ne retourne aucune info)
            (OkSignResponse.FileInfoDescriptor? fileInfo, string? error) = await DocumentExistsAsync(docId, authorizationHeader, timeOutSec);
            if (!string.IsNullOrEmpty(error) && !error.StartsWith("No document found")) return (null, error);

            if (string.IsNullOrEmpty(error))
            {
                // Le document est toujours actif et donc non signé par toutes les parties...
                if (fileInfo!.StatusLib == OkSignResponse.FileInfoDescriptor.StatusEnum.Active)
                    return (new DocumentStatusRet()
                    {
                        Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, 
                            "Awaiting signature.", "In afwachting van handtekening.", "En attente de signature.")
                    }, null);
                else
                    return (new DocumentStatusRet()
                    {
                        Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, 
                            "Undefined status.", "Ongedefinieerde status.", "Statut indéterminable.")
                    }, null);
            }
            GetOkSignHookInfoDescriptor getOkSignHookInfoDescriptor = new GetOkSignHookInfoDescriptor
            {
                SourceDocId = docId,
                AccountNbr = MercatorApi.Api.ValSafeInt(MercatorApi.Api.StrExtract(";" + authorizationHeader, ";", ";"))
            };
            // Awaited web-service call; a null reply means the call failed, and its last error
            // text is returned.
            OkSignHookInfoDescriptor? r2 = await MercatorController.xFunctions.xCallWebService<OkSignHookInfoDescriptor>(
                "https://restapi.vendor.example/api/OkSignHookInfo", getOkSignHookInfoDescriptor, timeOutSec);
            if (r2 == null)
                return (null, MercatorController.xFunctions.xCallWebServiceLastError);
            if (!string.IsNullOrEmpty(r2.Error))
                return (null, r2.Error);
            if (r2.NotFound)
                return (new DocumentStatusRet()
                {
                    Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Document not found !", "Document niet gevonden !", "Document non trouvé !")
                }, null);
            // Same threshold as the blocking version: valid >= required counts as fully signed, so
            // a required count of 0 also reads as fully signed.
            if (r2.NbrOfSigaturesValid >= r2.NbrOfSigaturesRequired)
                return (new DocumentStatusRet()
                {
                    SignedDocId = r2.SignedDocId,
                    Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Document signed by all parties.", "Document door alle partijen ondertekend.", "Document signé par toutes les parties.")
                }, null);
            else
                return (new DocumentStatusRet()
                {
                    SignedDocId = r2.SignedDocId,
                    Message = MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                        "Document is partially signed.", "Document is gedeeltelijk ondertekend.", "Document partiellement signé.") + "\r\n    " +
                        MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, "Number of required signatures: ", "Aantal vereiste handtekeningen: ", "Nombre de signatures attendues : ") +
                        r2.NbrOfSigaturesRequired.ToString() + ".\r\n    " +
                        MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, "Number of valid signatures: ", "Aantal geldige handtekeningen: ", "Nombre de signatures valides : ") +
                        r2.NbrOfSigaturesValid.ToString() + "."
                }, null);
        }
        // -----------------------Classes---------------------------------------------------
        public class FormDescriptor
        {
            /// <summary>
            /// Each property maps onto the form description JSON under its JsonProperty name.
            /// </summary>
            [JsonProperty("assignto")]
            public string? AssignTo { get; set; }
            [JsonProperty("sendtomeemail")]
            public string? SendToMeEmail { get; set; }
            [JsonProperty("filename")]
            public string? FileName { get; set; }
            [JsonProperty("sendtomeonly")]
            public bool SendToMeOnly { get; set; }
            [JsonProperty("logo")]
            public string? Logo { get; set; }
            [JsonProperty("reusable")]
            public bool Reusable { get; set; }
            /// <summary>
            /// Fields and SignersInfo stay null until they are set directly or created by
            /// PopulateFromHelpers.
            /// </summary>
            [JsonProperty("fields")]
            public List<Field>? Fields { get; set; }
            [JsonProperty("signersinfo")]
            public List<Signersinfo>? SignersInfo { get; set; }
            // Helpers (pas de toutes les options)...
            public List<FormHelper> FormHelpers = [];
            /// <summary>
            /// Appends one field and one signer per helper, numbered from 1, so fields are named
            /// SIG_FIELD_1, SIG_FIELD_2 and so on. When a helper has no TeamMemberId, the signer id
            /// is the fixed prefix plus the counter padded to four digits; the second helper gets
            /// the prefix followed by "0002". The field's SignerId and the signer's Id use the same
            /// expression, which is what links each field to its signer.
            /// </summary>
            internal void PopulateFromHelpers()
            {
                // Version simple : 1 champ par signataire.
                int cnt = 1;
                foreach (FormHelper fh in FormHelpers)
                {
                    // The lists are created lazily, so entries made by hand are kept and the
                    // helper entries are added after them.
                    Fields ??= [];
                    SignersInfo ??= [];
                    Fields.Add(new Field
                    {
                        FontSize = fh.FieldFontSize, Value = fh.FieldValue, Height = fh.FieldHeight,
                        InputType = fh.FieldInputType, Name = "SIG_FIELD_" + cnt.ToString(),
                        Marker = fh.FieldMarker, PageNbr = fh.FieldPageNbr, PosX = fh.FieldPosX,
                        PosY = fh.FieldPosY, Width = fh.FieldWidth, Readonly = fh.FieldReadonly,
                        Required = fh.FieldRequired, SignerId = fh.TeamMemberId ?? "bt_00000000-0000-0000-0000-00000000" + cnt.ToString().PadLeft(4,'0'),
                        SigningOptions = fh.SigningoptionsFromSigningOptionsEnum()
                    });
                    SignersInfo.Add(new Signersinfo()
                    {
                        ActingAs = fh.SignerInfoActingAs, Email = fh.SignerInfoEmail,
                        Id = fh.TeamMemberId ?? "bt_00000000-0000-0000-0000-00000000" + cnt.ToString().PadLeft(4, '0'),
                        Mobile = fh.SignerInfoMobile, Name = fh.SignerInfoName
                    });
                    cnt++;
                }
            }
            /// <summary>
            /// Simplified input for one signer and that signer's signature field;
            /// PopulateFromHelpers copies it into one Field and one Signersinfo.
            /// </summary>
            public class FormHelper
            {
                /// <summary>
                /// Flag values are powers of two so signing methods can be combined; for example,
                /// Pen | Eid = 6.
                /// </summary>
                [Flags]
                public enum SigningOptionsEnum
                {
                    Itsme = 1,
                    Pen = 2,
                    Eid = 4,
                    Tan = 8
                }
                public string? FieldMarker;
                public string FieldInputType = "CanvasSIG";
                /// <summary>
                /// Only FieldRequired gets the initializer, so FieldReadonly starts false.
                /// </summary>
                public bool FieldReadonly, FieldRequired = true;
                public int? FieldPageNbr;
                public double? FieldPosX;
                public double? FieldPosY;
                public double FieldWidth, FieldHeight;
                private string? teamMemberId;
                public SigningOptionsEnum FieldSigningOptions;
                public string? FieldFontSize;
                public string? FieldValue;

                /// <summary>
                /// Setting a non-empty id fills any still-null signer name, mobile, acting-as and
                /// email with empty strings. Values set earlier are kept because of ??=. The email
                /// backing field is written directly, so this path does not go through the email
                /// check.
                /// </summary>
                public string? TeamMemberId
                {
                    get => teamMemberId;
                    set
                    {
                        teamMemberId = value;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Init par défaut pour avoir tous les properties à récupérer en JSON...
                            SignerInfoName ??= "";
                            SignerInfoMobile ??= "";
                            SignerInfoActingAs ??= "";
                            signerInfoEmail ??= "";
                        }
                    }
                }
                public string? SignerInfoName;
                public string? SignerInfoActingAs;
                private string? signerInfoEmail;
                /// <summary>
                /// Null or empty is accepted. Any other value must pass Smtp.CheckEmail, or the
                /// setter throws ApplicationException before assigning and the previous value
                /// stays.
                /// </summary>
                public string? SignerInfoEmail
                {
                    get => signerInfoEmail;
                    set
                    {
                        if (!string.IsNullOrEmpty(value) && !DravaNix.Smtp.CheckEmail(value))
                            throw new ApplicationException($"SignerInfoEmail \"{value}\" is invalid!");
                        signerInfoEmail = value;
                    }
                }
                private string? signerInfoMobile;
                public string? SignerInfoMobile
                {
                    get => signerInfoMobile;
                    set
                    {
                        // Null or empty is stored without checks. Example: "+32470123456" passes,
                        // "0470123456" fails because the first digit must be 1 to 9, and "+32 470
                        // 12 34 56" fails on the spaces. The pattern allows 2 to 15 digits in
                        // total.
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Match a basic E.164 format: starts with a '+' and up to 15 digits (country code + national number)
                            var regex = new Regex(@"^\+?[1-9]\d{1,14}$");
                            if (!regex.IsMatch(value))
                                throw new ApplicationException($"SignerInfoMobile \"{value}\" is invalid!");
                        }
                        signerInfoMobile = value;
                    }
                }
                /// <summary>
                /// Builds one empty option object per set flag. For example, Pen | Eid gives pen
                /// and eid objects and leaves itsme and tan null; with no flags, all four stay
                /// null. The returned object is never null despite the nullable return type.
                /// </summary>
                internal Signingoptions? SigningoptionsFromSigningOptionsEnum()
                {
                    Signingoptions si = new Signingoptions();
                    if (FieldSigningOptions.HasFlag(SigningOptionsEnum.Itsme))
                        si.Itsme = new Itsme();
                    if (FieldSigningOptions.HasFlag(SigningOptionsEnum.Pen))
                        si.Pen = new Pen();
                    if (FieldSigningOptions.HasFlag(SigningOptionsEnum.Eid))
                        si.Eid = new Eid();
                    if (FieldSigningOptions.HasFlag(SigningOptionsEnum.Tan))
                        si.Tan = new Tan();
                    return si;
                }
            }
            /// <summary>
            /// One field entry of the form description. Position and page are nullable and stay
            /// null when the helper leaves them unset.
            /// </summary>
            public class Field
            {
                [JsonProperty("marker")]
                public string? Marker { get; set; }
                [JsonProperty("inputtype")]
                public string? InputType { get; set; }
                [JsonProperty("name")]
                public string? Name { get; set; }
                [JsonProperty("required")]
                public bool Required { get; set; }
                [JsonProperty("readonly")]
                public bool Readonly { get; set; }
                [JsonProperty("pagenbr")]
                public int? PageNbr { get; set; }
                [JsonProperty("posX")]
                public double? PosX { get; set; }
                [JsonProperty("posY")]
                public double? PosY { get; set; }
                [JsonProperty("width")]
                public double Width { get; set; }
                [JsonProperty("height")]
                public double Height { get; set; }
                [JsonProperty("signerid")]
                public string? SignerId { get; set; }
                [JsonProperty("signingoptions")]
                public Signingoptions? SigningOptions { get; set; }
                [JsonProperty("fontsize")]
                public string? FontSize { get; set; }
                [JsonProperty("value")]
                public string? Value { get; set; }
            }
            /// <summary>
            /// These classes carry no data; SigningoptionsFromSigningOptionsEnum sets an instance
            /// on Signingoptions for each selected signing method.
            /// </summary>
            public class Itsme
            {
            }
            public class Pen
            {
            }
            public class Eid
            {
            }
            public class Tan
            {
            }
            /// <summary>
            /// One signer entry; PopulateFromHelpers gives Id the same value as the SignerId of
            /// that signer's Field.
            /// </summary>
            public class Signersinfo
            {
                [JsonProperty("name")]
                public string? Name { get; set; }
                [JsonProperty("mobile")]
                public string? Mobile { get; set; }
                [JsonProperty("actingas")]
                public string? ActingAs { get; set; }
                [JsonProperty("id")]
                public string? Id { get; set; }
                [JsonProperty("email")]
                public string? Email { get; set; }
            }
            public class Signingoptions
            {
                [JsonProperty("eid")]
                public Eid? Eid { get; set; }
                [JsonProperty("pen")]
                public Pen? Pen { get; set; }
                [JsonProperty("tan")]
                public Tan? Tan { get; set; }
                [JsonProperty("itsme")]
                public Itsme? Itsme { get; set; }
            }
        }
        /// <summary>
        /// One shape for every service reply. Status is OK on success. Depending on the call,
        /// Reason holds the new document id or an error message, or it is renamed to result, errors
        /// or fileinfo before parsing.
        /// </summary>
        public class OkSignResponse
        {
            [JsonProperty("docid")]
            public string? DocId { get; set; }
            // used with formdesc/ call...
            [JsonProperty("result")]
            public List<ResultDescriptor>? Result { get; set; }
            [JsonProperty("fileinfo")]
            public FileInfoDescriptor? FileInfo { get; set; }
            [JsonProperty("reason")]
            public string? Reason { get; set; }
            [JsonProperty("errors")]
            public List<string>? errors { get; set; }
            [JsonProperty("status")]
            public string? Status { get; set; }
            public class ResultDescriptor
            {
                [JsonProperty("name")]
                public string? Name { get; set; }
                [JsonProperty("id")]
                public string? Id { get; set; }
                [JsonProperty("url")]
                public string? Url { get; set; }
            }
            public class FileInfoDescriptor
            {
                [JsonProperty("filename")]
                public string? FileName { get; set; }
                [JsonProperty("template")]
                public bool Template { get; set; }
                [JsonProperty("status")]
                public int Status { get; set; }
                /// <summary>
                /// Maps the numeric status: 1 gives Active, 2 gives Signed, and anything else, 0 or
                /// 3 included, gives Undefined.
                /// </summary>
                public StatusEnum StatusLib
                {
                    get
                    {
                        if (Status == 1)
                            return StatusEnum.Active;
                        else if (Status == 2)
                            return StatusEnum.Signed;
                        else
                            return StatusEnum.Undefined;
                    }
                }
                public enum StatusEnum
                {
                    Undefined = 0,
                    Active = 1,
                    Signed = 2
                }
            }
        }
        /// <summary>
        /// Request body that DocumentStatus sends to the hook-info web service.
        /// </summary>
        public class GetOkSignHookInfoDescriptor
        {
            public string? SourceDocId { get; set; }
            public int AccountNbr { get; set; }
        }
        /// <summary>
        /// Reply from the hook-info web service. The counts are used only when Error is empty and
        /// NotFound is false; valid is then compared with required to choose the signed or partly
        /// signed message.
        /// </summary>
        public class OkSignHookInfoDescriptor
        {
            public string? SignedDocId { get; set; }
            public short NbrOfSigaturesRequired { get; set; }
            public short NbrOfSigaturesValid { get; set; }
            public bool NotFound { get; set; }
            public string? Error { get; set; }
        }
    }
}
