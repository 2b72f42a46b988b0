/*
 * Wraps a remote HTTP API for loyalty customers, rewards, vouchers and sales documents. Each
 * public method builds an endpoint path and, for writes, a form-encoded body, then sends it
 * through Request. The XML reply is turned into retFreedelityCustomer, retFreedelityReward or
 * retFreedelityVoucher objects by the private Pars* methods. Request is the only transport: it
 * adds the key, picks the upload host when its last argument is true, and returns null on failure
 * after setting lastError and errorCode, so callers test for null and then read those fields. The
 * constructor stores the key, group and store ids that every path and body use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace QualaLor
{
    /// <summary>
    /// Client object holding credentials and the last error state; the public methods share
    /// lastError and errorCode, so a caller reads them right after the call that failed.
    /// </summary>
    public class Freedelity : IDisposable
    {
        /// <summary>
        /// Sent twice on each request: as the authkey query parameter always, and as the
        /// Authorization header only when non-empty.
        /// </summary>
        string _key;
        /// <summary>
        /// Scopes the customer endpoints (search, confirm, update, rewards).
        /// </summary>
        string _groupId;
        /// <summary>
        /// Scopes the document and voucher endpoints and is sent as Store_Used when a voucher is
        /// spent.
        /// </summary>
        string _storeId;

        /// <summary>
        /// Members are upper-case so that a lang attribute from the XML, once upper-cased, parses
        /// with Enum.Parse, and so that ToString gives the lang value sent by ConfirmCustomer.
        /// </summary>
        public enum langue
        {
            FR, NL, EN, DE
        }

        /// <summary>
        /// Set by Request on every failure but never cleared on success; GetRewards and GetVoucher
        /// set it to "" after a 404, so an empty message after a null result means "not found"
        /// rather than a transport error.
        /// </summary>
        public string lastError = null;
        /// <summary>
        /// Reset to default (0) at the start of each Request, then filled from a WebException
        /// response or from a status other than 200/201.
        /// </summary>
        public HttpStatusCode errorCode;

        /// <summary>
        /// Default host; url_api_upload is used instead only when Request gets img = true, which
        /// the voucher calls do.
        /// </summary>
        string url_api = "https://api.freedelity.com";
        string url_api_upload = "https://api-upload.freedelity.com";

        public Freedelity(string key, string groupId, string storeId)
        {
            TorlevikController.General.PatcheUpdate_3_139();
            _key = key;
            _groupId = groupId;
            _storeId = storeId;
        }

        public retFreedelityCustomer ShearchCustomerWithCustomField(string code)
        {
            // The code is escaped because it is placed in the query string; the first customer
            // element of the reply is parsed.
            string uri = "/groups/" + _groupId + "/customers?customfield=" + Uri.EscapeDataString(code);
            HttpWebResponse resp = Request(uri, "GET", null);

            // A null result means Request failed; the reason is in lastError and errorCode.
            if (resp != null)
                return ParsCustomer(resp);
            return null;
        }

        public retFreedelityCustomer ShearchCustomerWithEidBarcode(string code)
        {
            string uri = "/groups/" + _groupId + "/customers?eidbarcode=" + Uri.EscapeDataString(code);
            HttpWebResponse resp = Request(uri, "GET", null);

            if (resp != null)
                return ParsCustomer(resp);
            return null;

        }

        /// <summary>
        /// The id is a long, so it goes into the path without escaping.
        /// </summary>
        public retFreedelityCustomer ShearchCustomerWithFreedelityId(long code)
        {
            string uri = "/groups/" + _groupId + "/customers/" + code;
            HttpWebResponse resp = Request(uri, "GET", null);

            if (resp != null)
                return ParsCustomer(resp);
            return null;

        }

        public retFreedelityCustomer ShearchCustomerGlobals(string code)
        {
            // Searches the global group instead of _groupId, so customers outside this group can
            // be found by their card barcode.
            string uri = "/groups/global/customers?eidbarcode=" + Uri.EscapeDataString(code);
            HttpWebResponse resp = Request(uri, "GET", null);

            if (resp != null)
                return ParsCustomer(resp);
            return null;
        }

        public retFreedelityCustomer CreateOrUpdateCustomerWithEid()
        {
            string smartCardName = TorlevikController.Globals.instanceGlobals.SmartCardName;
            // Only the two reader names listed here are accepted; any other configured reader
            // throws ApplicationException before the card is touched.
            if (smartCardName != "ZOARTEM" && smartCardName != "ZOARA")
                throw new ApplicationException("L'écran n'est possible qu'avec les lecteur ZOART");

            // The card object is disposed when the block ends; if no card is inserted, control
            // falls through to the final return null without any request.
            using (GalviLix.eId eid = new GalviLix.eId(smartCardName, true))
            {
                if (eid != null && eid.IsCardInserted)
                {
                    string img = "";
                    string address = "";
                    string token = "";

                    //Photo
                    byte[] datas = eid.DataFile;

                    // Without the photo file no request is sent and null is returned.
                    if (datas == null)
                        return null;

                    img = Convert.ToBase64String(datas);

                    //Adresse
                    byte[] datasAdr = eid.AddressFile;
                    address = Convert.ToBase64String(datasAdr);

                    string uri = "/groups/" + _groupId;
                    // The body is the customer path followed by query-style fields; the base64
                    // values are escaped because '+', '/' and '=' would otherwise be read as form
                    // syntax.
                    string sfields = "/groups/" + _groupId + "/customers?foto=" + Uri.EscapeDataString(img) + "&address=" + Uri.EscapeDataString(address);
                    if (!string.IsNullOrEmpty(token))
                        sfields += "&token=" + token;

                    retFreedelityCustomer ret = new retFreedelityCustomer();

                    HttpWebResponse resp = Request(uri, "POST", sfields);
                    if (resp != null)
                    {
                        XmlDocument docS = new XmlDocument();
                        docS.Load(resp.GetResponseStream());

                        // Only the identity, custom fields and the new flag are read here; the
                        // consent flags and customer key are read only when new is "1".
                        XmlNode data = docS.GetElementsByTagName("customer").Item(0);
                        ret.Id = Convert.ToInt64(data.Attributes["id"].Value);
                        ret.Name = data.Attributes["name"].Value;
                        ret.FirstName = data.Attributes["firstname"].Value;

                        ret.CustomField1 = data.Attributes["customfield1"].Value;
                        ret.CustomField2 = data.Attributes["customfield2"].Value;
                        ret.CustomField3 = data.Attributes["customfield3"].Value;
                        ret.IsNew = data.Attributes["new"].Value == "1";

                        // These three values are what ConfirmCustomer needs to finish a newly
                        // created customer.
                        if (ret.IsNew)
                        {
                            ret.HasEmail = data.Attributes["hasemailallowed"].Value == "1";
                            ret.HasPhone = data.Attributes["hasphoneallowed"].Value == "1";
                            ret.CustomerKey = data.Attributes["customerkey"].Value;
                        }

                        return ret;
                        
                    }
                }
            }

            return null;
        }

        public bool ConfirmCustomer(retFreedelityCustomer ret, langue langue, bool allowmailing)
        {
            // Posts to the customer path with the customer key and language; the key comes from
            // ret.CustomerKey and is not escaped.
            string uri = "/groups/" + _groupId + "/customers/" + ret.Id;

            string patch = "/groups/" + _groupId + "/customers/" + ret.Id
            + "?update_customerkey=" + ret.CustomerKey
            + "&lang=" + langue.ToString();

            // For an existing customer the body holds only the key and language; consents and
            // contact data are sent only for a new one.
            if (ret.IsNew)
            {
                // allowemail is sent only when the server reported the email flag as allowed; e.g.
                // HasEmail true and AllowEmail false add "&allowemail=0", while HasEmail false
                // adds nothing.
                if (ret.HasEmail)
                {
                    if (ret.AllowEmail)
                        patch += "&allowemail=1";
                    else
                        patch += "&allowemail=0";
                }

                if (ret.HasPhone)
                {
                    if (ret.AllowPhone)
                        patch += "&allowphone=1";
                    else
                        patch += "&allowphone=0";
                }

                // Newsletter consent comes from the allowmailing argument, not from
                // ret.AllowMailing.
                patch += "&allowenews=" + (allowmailing ? 1 : 0);

                if (!string.IsNullOrEmpty(ret.Email))
                    patch += "&email=" + Uri.EscapeDataString(ret.Email);

                if (!string.IsNullOrEmpty(ret.Phone))
                    patch += "&phone=" + Uri.EscapeDataString(ret.Phone);

            }

            // Only success matters, so the response is closed at once.
            HttpWebResponse resp = Request(uri, "POST", patch);
            if (resp != null)
                resp.Close();

            return !(resp == null);
        }

        /// <summary>
        /// Sends only the custom fields that are non-empty; with all three empty the PATCH body is
        /// just the customer path.
        /// </summary>
        public bool UpdateCustomFieldCustomer(int id_freedelity, string customField1, string customField2, string customField3)
        {
            string uri = "/groups/" + _groupId + "/customers/" + id_freedelity.ToString();

            string patch = "/groups/" + _groupId + "/customers/" + id_freedelity.ToString();

            if (!string.IsNullOrEmpty(customField1))
                patch += "&customfield1=" + Uri.EscapeDataString(customField1);

            if (!string.IsNullOrEmpty(customField2))
                patch += "&customfield2=" + Uri.EscapeDataString(customField2);

            if (!string.IsNullOrEmpty(customField3))
                patch += "&customfield3=" + Uri.EscapeDataString(customField3);

            HttpWebResponse resp = Request(uri, "PATCH", patch);
            if (resp != null)
            {
                resp.Close();
                return true;
            }
            return false;

        }

        /// <summary>
        /// Column names are built from the prefix letter: with letter "C" the id is read from
        /// C_freedelity and the points are written to C_POINTS.
        /// </summary>
        public bool UpdateCustomerPointWithFreedId(DataRow dr, string letter)
        {
            // When the points column is absent there is nothing to update and true is returned;
            // false comes only from a failed customer lookup.
            if (dr.Table.Columns.Contains(letter + "_POINTS"))
            {
                // A DBNull in the id column makes Convert.ToInt64 throw rather than return false.
                retFreedelityCustomer c = ShearchCustomerWithFreedelityId(Convert.ToInt64(dr[letter + "_freedelity"]));
                if (c != null)
                {
                    TorlevikApi.Api.SmartReplace(dr, letter + "_POINTS", c.Points);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public bool UpdatePointFreedelity(long id_freedelity, int point)
        {
            string uri = "/groups/" + _groupId + "/customers/" + id_freedelity.ToString();

            string patch = "/groups/" + _groupId + "/customers/" + id_freedelity.ToString();

            // The new point value is sent as "&point=N" after the customer path in a PATCH body.
            patch += string.Format("&point={0}", point);

            HttpWebResponse resp = Request(uri, "PATCH", patch);
            if (resp != null)
            {
                resp.Close();
                return true;
            }
            return false;

        }

        /// <summary>
        /// Reads the inserted card first, then refetches the full customer record by id; returns
        /// null when no usable id is found or the lookup fails.
        /// </summary>
        public retFreedelityCustomer ShearchOrCreateCustomer(long id_freedelity)
        {
            retFreedelityCustomer ret = new retFreedelityCustomer();

            //Lecture de l'EID
            ret = CreateOrUpdateCustomerWithEid();

            // A missing card or failed card request still goes on with an empty object so that the
            // id passed in can be used.
            if (ret == null)
                ret = new retFreedelityCustomer();

            //On est en preview, le client est connu ou null
            if (id_freedelity != 0 && id_freedelity != Int64.MinValue)
            {
                // An id from the card wins when it is positive; the argument fills in only when
                // the card gave none.
                if (ret.Id <= 0)
                    ret.Id = id_freedelity;
            }

            // When Id is still Int64.MinValue no lookup is done and null is returned.
            if (ret.Id != Int64.MinValue)
            {
                // The card reply carries only a few attributes, so the full record is fetched with
                // ParsCustomer.
                retFreedelityCustomer ret2 = ShearchCustomerWithFreedelityId(ret.Id);

                if (ret2 != null)
                {
                    // ParsCustomer does not read the new-customer fields, so they are copied from
                    // the card reply for ConfirmCustomer to use.
                    ret2.IsNew = ret.IsNew;
                    ret2.HasEmail = ret.HasEmail;
                    ret2.HasPhone = ret.HasPhone;
                    ret2.CustomerKey = ret.CustomerKey;
                }

                return ret2;

            }

            return null;

        }

        /// <summary>
        /// Returns {document id, ref}; both stay 0 when Request fails or the status is not 200, so
        /// a 201 reply also yields zeros.
        /// </summary>
        public long[] SendDoc(DataRow cli, DataRow pied, System.Data.DataTable ligne, double point)
        {
            long[] ret = new long[2];

            // The document path ends with the customer id taken from the client row.
            string patch = "/stores/" + _storeId + "/documents/" + cli["id_freedelity"].ToString();

            StringBuilder sContent = new StringBuilder();
            sContent.AppendFormat("stores/{0}", _storeId);
            sContent.AppendFormat("&PACK[0][Name]={0}", cli["id_freedelity"]);
            // Amounts pass through Transform and then have every '.' removed before being sent.
            sContent.AppendFormat("&PACK[0][Total]={0}", TorlevikApi.Api.Transform(point).Replace(".", ""));
            sContent.AppendFormat("&PACK[0][Total_Pay]={0}", TorlevikApi.Api.Transform(Convert.ToDouble(pied["Mnt_Client"])).Replace(".", ""));
            sContent.AppendFormat("&PACK[0][Mnt_Corr_Vat]={0}", Uri.EscapeDataString(pied["Mnt_Corr_Vat"].ToString()));
            // Exactly one loyalty line is sent, numbered 1.
            sContent.AppendFormat("&PACK[0][Off_Loyavte][0][Line]={0}", 1);
            sContent.AppendFormat("&PACK[0][Off_Loyavte][0][Type]={0}&PACK[0][Off_Loyavte][0][Compte]={1}&PACK[0][Off_Loyavte][0][Ref]={2}", Uri.EscapeDataString(pied["Av_mod"].ToString()), Uri.EscapeDataString(pied["Av_Cpt"].ToString()), Uri.EscapeDataString(pied["Av_Ref"].ToString()));

            sContent.AppendFormat("&PACK[0][Off_Loyavte][0][Motif]={0}", pied["Av_Loy_Permise"]);

            // Item indices start at 1 and increase by one per row of the line table, in row order.
            int i = 1;

            foreach (DataRow drLigne in ligne.Rows)
            {
                sContent.AppendFormat("&PACK[0][Off_Item][{0}][Code]={1}", i, Uri.EscapeDataString(drLigne["cd_barre"].ToString()));
                sContent.AppendFormat("&PACK[0][Off_Item][{0}][Desc]={1}", i, Uri.EscapeDataString(drLigne["libelle"].ToString()));
                sContent.AppendFormat("&PACK[0][Off_Item][{0}][QTY]={1}", i, Uri.EscapeDataString(drLigne["qte"].ToString()));
                sContent.AppendFormat("&PACK[0][Off_Item][{0}][Unit]={1}", i, Uri.EscapeDataString(drLigne["unite"].ToString()));
                // Each item price is formatted like the totals, through Transform with dots
                // removed.
                sContent.AppendFormat("&PACK[0][Off_Item][{0}][TotalDiscount]={1}", i, TorlevikApi.Api.Transform(Convert.ToDouble(drLigne["pV_net"])).Replace(".", ""));
                sContent.AppendFormat("&PACK[0][Off_Item][{0}][UnitPriceVAT]={1}", i, TorlevikApi.Api.Transform(Convert.ToDouble(drLigne["pV_ht"])).Replace(".", ""));

                i++;
            }

            HttpWebResponse resp = Request(patch, "POST", sContent.ToString());

            if (resp != null)
            {
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    XmlDocument docS = new XmlDocument();
                    docS.Load(resp.GetResponseStream());

                    XmlNode data = docS.GetElementsByTagName("document").Item(0);
                    ret[0] = Convert.ToInt64(data.Attributes["id"].Value);
                    ret[1] = Convert.ToInt64(data.Attributes["ref"].Value);
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Fetches the customer resource and collects every voucher element in it; null means the
        /// request failed, an empty list means none were returned.
        /// </summary>
        public List<retFreedelityReward> GetRewards(long id_freedelity)
        {
            string uri = "/groups/" + _groupId + "/customers/" + id_freedelity;
            List<retFreedelityReward> ret = null;

            HttpWebResponse resp = Request(uri, "GET", null);
            if (resp != null)
                ret = ParsReward(resp);
            else if (errorCode == HttpStatusCode.NotFound)
                lastError = "";

            return ret;
        }

        /// <summary>
        /// A null reward returns null without any request.
        /// </summary>
        public retFreedelityVoucher GetVoucher(retFreedelityReward reward, long id_freedelity)
        {
            if (reward != null)
            {
                string uri = "/stores/" + _storeId;

                StringBuilder sfields = new StringBuilder();
                sfields.AppendFormat("stores/{0}", _storeId);
                sfields.AppendFormat("&Description={0}", Uri.EscapeDataString(reward.Description));
                sfields.AppendFormat("&Amount={0}", TorlevikApi.Api.Transform(reward.Valeur).Replace(".", ""));
                sfields.AppendFormat("&Boughtby={0}", id_freedelity);

                // The final true sends this request to the upload host.
                HttpWebResponse resp = Request(uri, "POST", sfields.ToString(), true);
                if (resp != null)
                {
                    retFreedelityVoucher ret = new retFreedelityVoucher();
                    ret = ParsVoucher(resp);
                    // The reward is attached so the caller keeps its description and value
                    // together with the issued voucher.
                    ret.Reward = reward;

                    return ret;
                }
                else if (errorCode == HttpStatusCode.NotFound)
                    lastError = "";
            }

            return null;
        }

        public retFreedelityVoucher GetVoucherById(long id)
        {
            string uri = "/vouchers/" + id;

            // Uses the upload host; the reply is parsed from its first vouchers element.
            HttpWebResponse resp = Request(uri, "GET", null, true);
            if (resp != null)
                return ParsVoucher(resp);
            else
                return null;
        }

        /// <summary>
        /// Spends an amount on the voucher for this store; the response body is not read, and
        /// success means only that Request returned non-null.
        /// </summary>
        public bool UseVoucher(long id, double valeur)
        {
            string uri = "/vouchers/" + id;

            StringBuilder sfields = new StringBuilder();

            sfields.AppendFormat("vouchers/{0}", id);
            sfields.AppendFormat("&Store_Used={0}", _storeId);
            // The amount is formatted like the document totals, through Transform with dots
            // removed.
            sfields.AppendFormat("&Amount={0}", TorlevikApi.Api.Transform(valeur).Replace(".", ""));

            HttpWebResponse resp = Request(uri, "POST", sfields.ToString(), true);

            return !(resp == null);
        }

        /// <summary>
        /// Links a voucher to a document on the default host; true when the POST returns 200 or
        /// 201.
        /// </summary>
        public bool ApplyVoucher(long id_freedelity, long id_voucher)
        {
            string uri = "/stores/" + _storeId + "/document/" + id_freedelity;

            StringBuilder sfields = new StringBuilder();

            sfields.AppendFormat("stores/{0}", _storeId);
            sfields.AppendFormat("&Document={0}", id_freedelity);
            sfields.AppendFormat("&Voucher={0}", id_voucher);

            HttpWebResponse resp = Request(uri, "POST", sfields.ToString());

            return !(resp == null);
        }

        /// <summary>
        /// Sends DELETE to a path built from the store segment and the given id; true when Request
        /// succeeds.
        /// </summary>
        public bool DeleteDoc(long id)
        {
            string patch = "/stores/" + id;
            HttpWebResponse resp = Request(patch, "DELETE", null);
            return !(resp == null);
        }

        /// <summary>
        /// Attributes phone, email, street, streetbox and streetnumber may be missing; any other
        /// missing attribute or a missing customer element raises NullReferenceException.
        /// </summary>
        private retFreedelityCustomer ParsCustomer(HttpWebResponse resp)
        {
            XmlDocument docS = new XmlDocument();
            docS.Load(resp.GetResponseStream());

            // The response is closed only after Load has read the whole stream.
            resp.Close();
            XmlNode data = docS.GetElementsByTagName("customer").Item(0);

            retFreedelityCustomer ret = new retFreedelityCustomer();
            ret.Id = Convert.ToInt64(data.Attributes["id"].Value);
            ret.Name = data.Attributes["name"].Value;
            ret.FirstName = data.Attributes["firstname"].Value;

            ret.Sex = data.Attributes["gender"].Value;
            // Dates and numbers are converted with the current culture.
            ret.BirthDate = Convert.ToDateTime(data.Attributes["birthdate"].Value);
            ret.Remarks = data.Attributes["remarks"].Value;
            ret.AllowPhone = data.Attributes["allowphone"].Value == "1";
            ret.AllowMailing = data.Attributes["allowenews"].Value == "1";
            ret.AllowEmail = data.Attributes["allowemail"].Value == "1";
            ret.LastBought = Convert.ToDateTime(data.Attributes["lastbought"].Value);
            ret.Joined = Convert.ToDateTime(data.Attributes["joined"].Value);
            XmlAttribute attr = data.Attributes["phone"];
            if (attr != null)
                ret.Phone = attr.Value;

            attr = data.Attributes["email"];
            if (attr != null)
            {
                ret.Email = attr.Value;
                // emailerrors is read only when an email attribute is present.
                ret.EmailErrors = Convert.ToInt32(data.Attributes["emailerrors"].Value);
            }

            ret.City = data.Attributes["city"].Value;
            ret.Postal = data.Attributes["zipcode"].Value;

            attr = data.Attributes["street"];
            if (attr != null)
                ret.Street = data.Attributes["street"].Value;

            attr = data.Attributes["streetbox"];
            if (attr != null)
                ret.Box = data.Attributes["streetbox"].Value;

            attr = data.Attributes["streetnumber"];
            if (attr != null)
                ret.Number = data.Attributes["streetnumber"].Value;

            ret.CustomField1 = data.Attributes["customfield1"].Value;
            ret.CustomField2 = data.Attributes["customfield2"].Value;
            ret.CustomField3 = data.Attributes["customfield3"].Value;
            // Values other than FR, NL, EN or DE after upper-casing make Enum.Parse throw
            // ArgumentException.
            ret.Lang = (langue)Enum.Parse(typeof(langue), data.Attributes["lang"].Value.ToUpper());
            ret.Loyalty = data.Attributes["loyaltycode"].Value;
            ret.Vat = data.Attributes["vatnumber"].Value;
            ret.Company = data.Attributes["company"].Value;
            ret.Source = data.Attributes["source"].Value;
            ret.CardNumber = data.Attributes["cardnumber"].Value;
            ret.Country = data.Attributes["country"].Value;
            ret.Parent = Convert.ToInt32(data.Attributes["parent"].Value);
            ret.Points = Convert.ToInt32(data.Attributes["points"].Value);
            
            return ret;
        }

        private List<retFreedelityReward> ParsReward(HttpWebResponse resp)
        {
            XmlDocument docS = new XmlDocument();
            docS.Load(resp.GetResponseStream());

            resp.Close();
            List<retFreedelityReward> ret = new List<retFreedelityReward>();

            // Every voucher element in the reply becomes one reward, in document order.
            XmlNodeList datas = docS.GetElementsByTagName("voucher");

            foreach (XmlNode data in datas)
            {
                retFreedelityReward d = new retFreedelityReward();
                d.Id = Convert.ToInt64(data.Attributes["id"].Value);
                d.Lang = (langue)Enum.Parse(typeof(langue), data.Attributes["lang"].Value.ToUpper());
                d.Description = data.Attributes["description"].Value;
                d.Points = Convert.ToInt32(data.Attributes["points"].Value);
                // The value is parsed with the current culture's decimal separator.
                d.Valeur = Convert.ToDouble(data.Attributes["value"].Value);
                d.Reference = data.Attributes["reference"].Value;
                ret.Add(d);
            }

            return ret;
        }

        private retFreedelityVoucher ParsVoucher(HttpWebResponse resp)
        {
            XmlDocument docS = new XmlDocument();
            docS.Load(resp.GetResponseStream());

            resp.Close();
            // Only the first vouchers element is read; a reply without one raises
            // NullReferenceException on the next line.
            XmlNode data = docS.GetElementsByTagName("vouchers").Item(0);

            retFreedelityVoucher ret = new retFreedelityVoucher();
            ret.Id = Convert.ToInt64(data.Attributes["id"].Value);
            ret.Name = data.Attributes["name"].Value;
            ret.Storeissueer = Convert.ToInt64(data.Attributes["storeissueer"].Value);
            ret.Boughtby = Convert.ToInt64(data.Attributes["boughtby"].Value);
            ret.Owner = Convert.ToInt64(data.Attributes["owner"].Value);
            ret.Template = Convert.ToInt64(data.Attributes["template"].Value);
            ret.Created = Convert.ToDateTime(data.Attributes["created"].Value);
            ret.Validitybegin = Convert.ToDateTime(data.Attributes["validitybegin"].Value);
            ret.Validityend = Convert.ToDateTime(data.Attributes["validityend"].Value);
            ret.Minpurchase = Convert.ToDouble(data.Attributes["minpurchase"].Value);
            ret.Partialauthorized = data.Attributes["partialauthorized"].Value == "1";
            ret.Barcode = data.Attributes["barcode"].Value;
            ret.Valeur = Convert.ToDouble(data.Attributes["value"].Value);
            ret.Balance = Convert.ToDouble(data.Attributes["balance"].Value);
            ret.Userdata1 = data.Attributes["userdata1"].Value;
            ret.Userdata2 = data.Attributes["userdata2"].Value;
            ret.Userdata3 = data.Attributes["userdata3"].Value;
            ret.Isvalid = data.Attributes["isvalid"].Value == "1";

            return ret;
        }

        /// <summary>
        /// Sends one request and returns the response only for 200 or 201; every other outcome
        /// returns null with lastError set.
        /// </summary>
        private HttpWebResponse Request(string endpoint, string method, string sfields, bool img = false)
        {
            // This is a process-wide setting, so it also affects every other HTTP request the
            // program makes afterwards.
            System.Net.ServicePointManager.Expect100Continue = false;
            errorCode = default(HttpStatusCode);

            string url = img ? url_api_upload : url_api;

            // The key is appended with the separator the path needs: "/vouchers/5" becomes
            // "/vouchers/5?authkey=...", while a path that already has "?eidbarcode=X" gets
            // "&authkey=...".
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + endpoint + (endpoint.Contains("?") ? "&" : "?") + "authkey=" + _key);
            request.Method = method;
            request.ContentType = "application/x-www-form-urlencoded";

            if (!string.IsNullOrEmpty(_key))
                request.Headers.Add("Authorization", _key);

            // GET and DELETE calls pass null here, so no body is written and ContentLength is not
            // set.
            if (!string.IsNullOrEmpty(sfields))
                PostParams(request, sfields);

            //Envoi + récup de la reponse
            HttpWebResponse ret = null;
            try
            {
                // GetResponse throws WebException for 4xx and 5xx statuses, so those failures
                // arrive in the catch block below.
                ret = request.GetResponse() as HttpWebResponse;
            }
            catch (WebException ex)
            {
                // The error response is disposed once its status code has been read.
                using (var resp = ex.Response)
                {
                    if (resp != null)
                    {
                        var httpResponse = (HttpWebResponse)resp;
                        errorCode = httpResponse.StatusCode;
                    }
                }

                lastError = ex.Message;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
            }

            if (ret == null)
            {
                // A localized "no connection" message is used only when no exception message was
                // stored.
                if (string.IsNullOrEmpty(lastError))
                    lastError = string.Format(TorlevikApi.Api.Iif_langue(TorlevikController.Globals.Langue, "Pas de connexion Internet, e-Boks offline", "Geen internetverbinding, e-Boks offline", "No Internet connection, e-Boks offline"), "Torlevik");

                return null;
            }
            else
            {
                // Other success codes such as 204 are treated as failures as well.
                if (ret.StatusCode != HttpStatusCode.OK && ret.StatusCode != HttpStatusCode.Created)
                {
                    lastError = ret.StatusDescription;
                    errorCode = ret.StatusCode;
                    return null;
                }

                return ret;
            }
        }

        /// <summary>
        /// Writes the body as UTF-8 and sets ContentLength to its byte count, which must happen
        /// before GetRequestStream is opened.
        /// </summary>
        private void PostParams(HttpWebRequest request, string sFields)
        {
            request.ContentLength = Encoding.UTF8.GetByteCount(sFields);
            // Any exception while writing is ignored here; the request still goes on to
            // GetResponse in Request, whose own catch records a failure.
            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(Encoding.UTF8.GetBytes(sFields), 0, Encoding.UTF8.GetByteCount(sFields));
                }
            }
            catch { }
        }

        /// <summary>
        /// true when a GET on the picture resource returns 200 or 201.
        /// </summary>
        public bool CheckPicture(string id)
        {
            string uri = "/docpicture/" + id;
            HttpWebResponse resp = Request(uri, "GET", null);
            return !(resp == null);
        }

        /// <summary>
        /// Holds nothing to release; implementing IDisposable lets the class be used in a using
        /// statement.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
