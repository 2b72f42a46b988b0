/*
 * Wraps a loyalty web service for a point-of-sale: it looks up and registers customers (also from
 * an inserted ID card), updates their contact data, consents, VAT number, custom fields and
 * points, posts sales, lists rewards and handles vouchers. Every public method builds a relative
 * path and an ampersand-joined body, then calls SendRequest, which adds the key, picks one of two
 * base addresses and returns the response or null. The XML replies are turned into result objects
 * by the private Decode methods. Failures reach callers as null, false or zeroed values, with
 * details in the shared lastError and errorCode fields. Those fields persist across calls, so they
 * are only meaningful right after a failing call.
 */
using DalsaTia;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;

namespace QualaLor
{

    /// <summary>
    /// One instance serves one shop: the group id goes into customer, reward and voucher-barcode
    /// paths, and the store id goes into sale, voucher-creation, voucher-usage and card-less
    /// registration paths. Instances keep no connection, so creating one per operation or reusing
    /// one both work, but the error fields are shared by all calls made on the same instance.
    /// </summary>
    public class Freedelity : IDisposable
    {
        /// <summary>
        /// Language codes sent to and read from the service; Enum.Parse and TryParse map the
        /// service's codes onto these names after upper-casing, and XX is the fallback used when a
        /// reward's language is not one of the others.
        /// </summary>
        public enum langue { FR, NL, EN, DE, XX }

        private string _key;
        private string _groupid;
        private string _storeId;
        /// <summary>
        /// Base address for customer, sale and reward calls; SendRequest uses it whenever its
        /// voucher flag is false.
        /// </summary>
        private string _urlBaseFreedelity = "https://api.freedelity.be/api/fidel/";
        /// <summary>
        /// Base address for voucher calls; SendRequest uses it only when a caller passes voucher =
        /// true.
        /// </summary>
        private string _urlBaseVoucher = "https://api.freedelity.be/api/vouchers/";
        /// <summary>
        /// Set by SendRequest to the server's error body or to an exception message, and cleared by
        /// GetRewards and GetVoucher when the failure is a 404; nothing resets it on success, so a
        /// stale message can remain after a later call succeeds.
        /// </summary>
        public string lastError;
        /// <summary>
        /// HTTP status of the last non-success reply that had content; transport exceptions leave
        /// it unchanged, so check it together with lastError only after a call has returned null or
        /// false.
        /// </summary>
        public System.Net.HttpStatusCode errorCode;


        /// <summary>
        /// The key is appended to every request URL and also sent as a header when non-empty;
        /// groupId and storeId are inserted into paths as given, without escaping.
        /// </summary>
        public Freedelity(string key, string groupId, string storeId)
        {
            MercatorController.General.TestDll(0);
            _key = key;
            _groupid = groupId;
            _storeId = storeId;
        }

        /// <summary>
        /// Returns every customer whose custom field matches the code, an empty list when the reply
        /// holds no customer element, or null when the request fails.
        /// </summary>
        public List<retFreedelityCustomer> ShearchCustomerWithCustomField(string code)
        {
            string urlAdd = "customercustom/" + _groupid + "/" + Uri.EscapeDataString(code);
            using (var httpResp = SendRequest(urlAdd, "GET", null))
            {
                if (httpResp != null)
                    return DecodeResponseShearchCustomers(httpResp);
            }
            return null;
        }
        /// <summary>
        /// Looks up one customer from an ID-card barcode; the reply must hold a customer element,
        /// since the single-customer decoder reads attributes from the first one without a null
        /// check.
        /// </summary>
        public retFreedelityCustomer ShearchCustomerWithEidBarcode(string code)
        {
            string urlAdd = "customerbarcode/" + _groupid + "/" + Uri.EscapeDataString(code);
            using (var httpResp = SendRequest(urlAdd, "GET", null))
            {
                if (httpResp != null)
                    return DecodeResponseShearch(httpResp);
            }
            return null;
        }
        /// <summary>
        /// Fetches one customer by the service's numeric id; this is the lookup that
        /// ShearchOrCreateCustomer and UpdateCustomerPointWithFreedId depend on, and it returns
        /// null when the request fails.
        /// </summary>
        public retFreedelityCustomer ShearchCustomerWithFreedelityId(long code)
        {
            string urlAdd = "customer/" + _groupid + "/" + code.ToString();
            using (var httpResp = SendRequest(urlAdd, "GET", null))
            {
                if (httpResp != null)
                    return DecodeResponseShearch(httpResp);
            }
            return null;
        }
        /// <summary>
        /// Searches across the service rather than within this group, since the path carries no
        /// group id; the result is a list, empty when nothing matches.
        /// </summary>
        public List<retFreedelityCustomer> ShearchCustomerGlobals(string code)
        {
            string urlAdd = "customersglobal/" + Uri.EscapeDataString(code);
            using (var httpResp = SendRequest(urlAdd, "GET", null))
            {
                if (httpResp != null)
                    return DecodeResponseShearchCustomers(httpResp);
            }
            return null;
        }

        public List<retFreedelityCustomer> ShearchCustomers(string code)
        {
            string urlAdd = "customers/" + _groupid;
            // The search text is passed as the pattern query argument, already escaped here,
            // instead of as part of the path; SendRequest adds it only when it is not blank, so an
            // empty code lists without a filter.
            using (var httpResp = SendRequest(urlAdd, "GET", null, false, Uri.EscapeDataString(code)))
            {
                if (httpResp != null)
                    return DecodeResponseShearchCustomers(httpResp);
            }
            return null;
        }
        /// <summary>
        /// Reads the inserted ID card and registers or updates that person with the service,
        /// returning the customer plus the new-customer flags that ConfirmCustomer needs later. It
        /// returns null when no card is inserted, the card yields no identity data or the request
        /// fails.
        /// </summary>
        public retFreedelityCustomer CreateOrUpdateCustomerWithEid()
        {
            //prendre le smarcard en cours
            string smartName;
            // Without a UI object the native reader is assumed; otherwise the UI's configured
            // reader name is used, and only the two names tested next are accepted.
            if (MercatorController.Globals.MercatorUi == null)
                smartName = "NATIVE";
            else
                smartName = MercatorController.Globals.MercatorUi.SmartCardName;

            if (smartName != "SDK" && smartName != "NATIVE") throw new ApplicationException("SmartCardName should be SDK or NATIVE !");
            // The reader object is disposed when the block ends, so the card data must be copied
            // out before the using block closes.
            using (GalviLix.eId electronicId = new GalviLix.eId(smartName, true))
            {
                //lire les inforamtions du client par son eid
                if (electronicId != null && electronicId.IsCardInserted)
                {
                    string dataFile = "";
                    string addressFile = "";
                    string pictureFile = "";
                    byte[] dataFileByte = electronicId.DataFile;
                    // No identity data means nothing can be registered, so the method stops before
                    // any request is sent.
                    if (dataFileByte == null) return null;
                    dataFile = Convert.ToBase64String(dataFileByte);

                    byte[] adrFileByte = electronicId.AddressFile;
                    addressFile = Convert.ToBase64String(adrFileByte);
                    string urlAdd = "customer/" + _groupid;
                    // The identity and address data are sent base64-encoded, so the service
                    // receives the card's raw files rather than parsed fields.
                    string requestBody = "groupid=" + _groupid + "&identity=" + Uri.EscapeDataString(dataFile) + "&adress=" + Uri.EscapeDataString(addressFile);
                    if (!string.IsNullOrEmpty(pictureFile)) requestBody += "&picture=" + Uri.EscapeDataString(pictureFile);

                    retFreedelityCustomer retVal = new retFreedelityCustomer();
                    using (var httpResp = SendRequest(urlAdd, "POST", requestBody))
                    {
                        if (httpResp != null)
                        {
                            var xmlDocument = new System.Xml.XmlDocument();
                            xmlDocument.Load(httpResp.GetResponseStream());
                            // The first customer element of the reply is used, and its id, name,
                            // firstname, customfield and isnew attributes are read without null
                            // checks, so all of them must be present.
                            var customerNode = xmlDocument.GetElementsByTagName("customer").Item(0);
                            retVal.Id = MercatorApi.Api.ConvertToInt64(customerNode.Attributes["id"].Value);
                            retVal.Name = customerNode.Attributes["name"].Value;
                            retVal.FirstName = customerNode.Attributes["firstname"].Value;
                            retVal.CustomField1 = customerNode.Attributes["customfield1"].Value;
                            retVal.CustomField2 = customerNode.Attributes["customfield2"].Value;
                            retVal.CustomField3 = customerNode.Attributes["customfield3"].Value;
                            retVal.IsNew = customerNode.Attributes["isnew"].Value == "Y";
                            // The service reports email and phone presence and the confirmation
                            // key only for a newly created customer; for existing ones these
                            // properties keep their defaults.
                            if (retVal.IsNew)
                            {
                                retVal.HasEmail = customerNode.Attributes["hasemail"].Value == "Y";
                                retVal.HasPhone = customerNode.Attributes["hasphone"].Value == "Y";
                                retVal.CustomerKey = customerNode.Attributes["customerkey"].Value;
                            }
                            return retVal;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Registers a customer without a card when Id is not positive, or updates an existing one
        /// when Id is positive. On creation the reply fills Id, names, custom fields and the
        /// new-customer flags into the same object; on update the reply is not read. Returns the
        /// same object on success and null on failure.
        /// </summary>
        public retFreedelityCustomer CreateOrUpdateCustomerWithoutEid(retFreedelityCustomer ret)
        {
            bool alreadyExist = false;
            // Creation goes to a store-scoped path, while an update switches to the group-scoped
            // customer path with the id, and the method switches from POST to PUT.
            string urlAdd = "customernoeid/" + _storeId;
            StringBuilder requestBodyBuild = new StringBuilder();
            if (ret.Id > 0)
            {
                urlAdd = "customer/" + _groupid + "/" + ret.Id.ToString();
                // On update the body begins with groupid, so every following field needs a leading
                // ampersand; on creation name opens the body, which is why only the name format
                // differs.
                requestBodyBuild.Append("groupid=" + _groupid + "&userid=" + ret.Id.ToString());
                alreadyExist = true;
            }
            // On creation the core identity and address fields are always sent, even when empty;
            // on update a field is sent only when it has a value, so an update cannot blank a
            // stored field.
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.Name))) requestBodyBuild.AppendFormat(alreadyExist ? "&name={0}" : "name={0}", Uri.EscapeDataString(ret.Name ?? ""));
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.FirstName))) requestBodyBuild.AppendFormat("&firstname={0}", Uri.EscapeDataString(ret.FirstName ?? ""));
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.Sex))) requestBodyBuild.AppendFormat("&sex={0}", Uri.EscapeDataString(ret.Sex ?? ""));
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.Street))) requestBodyBuild.AppendFormat("&street={0}", Uri.EscapeDataString(ret.Street ?? ""));
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.Number))) requestBodyBuild.AppendFormat("&number={0}", Uri.EscapeDataString(ret.Number ?? ""));
            // Box, phone and email are optional in both modes and are sent only when non-empty.
            if (!string.IsNullOrEmpty(ret.Box)) requestBodyBuild.AppendFormat("&box={0}", Uri.EscapeDataString(ret.Box));
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.Postal))) requestBodyBuild.AppendFormat("&postcode={0}", Uri.EscapeDataString(ret.Postal ?? ""));
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.City))) requestBodyBuild.AppendFormat("&city={0}", Uri.EscapeDataString(ret.City ?? ""));
            if (!alreadyExist || (alreadyExist && !string.IsNullOrEmpty(ret.Country))) requestBodyBuild.AppendFormat("&country={0}", Uri.EscapeDataString(ret.Country ?? ""));
            if (!string.IsNullOrEmpty(ret.Phone)) requestBodyBuild.AppendFormat("&phone={0}", Uri.EscapeDataString(ret.Phone));
            if (!string.IsNullOrEmpty(ret.Email)) requestBodyBuild.AppendFormat("&email={0}", Uri.EscapeDataString(ret.Email));
            // On update the birth date is sent only when it is later than 1 January 1900, so an
            // unset date does not overwrite the stored one. On creation it is always sent as
            // day/month/year, for example 5 March 1980 becomes 05/03/1980.
            if (!alreadyExist || (alreadyExist && ret.BirthDate > new DateTime(1900, 1, 1))) requestBodyBuild.AppendFormat("&birthdate={0}", ret.BirthDate.ToString("dd/MM/yyyy"));
            using (var httpResp = SendRequest(urlAdd, alreadyExist ? "PUT" : "POST", requestBodyBuild.ToString()))
            {
                if (httpResp != null)
                {
                    // Only a creation reply carries the new customer; attributes here are read
                    // with null-conditional access, so missing ones leave the properties null or
                    // false.
                    if (!alreadyExist)
                    {
                        var xmlDocument = new System.Xml.XmlDocument();
                        xmlDocument.Load(httpResp.GetResponseStream());
                        var customerNode = xmlDocument.GetElementsByTagName("customer").Item(0);
                        ret.Id = MercatorApi.Api.ConvertToInt64(customerNode.Attributes["id"]?.Value);
                        ret.Name = customerNode.Attributes["name"]?.Value;
                        ret.FirstName = customerNode.Attributes["firstname"]?.Value;
                        ret.CustomField1 = customerNode.Attributes["customfield1"]?.Value;
                        ret.CustomField2 = customerNode.Attributes["customfield2"]?.Value;
                        ret.CustomField3 = customerNode.Attributes["customfield3"]?.Value;
                        ret.IsNew = customerNode.Attributes["isnew"]?.Value == "Y";
                        if (ret.IsNew)
                        {
                            ret.HasEmail = customerNode.Attributes["hasemail"]?.Value == "Y";
                            ret.HasPhone = customerNode.Attributes["hasphone"]?.Value == "Y";
                            ret.CustomerKey = customerNode.Attributes["customerkey"]?.Value;
                        }
                    }
                    return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// Confirm Customer Creation
        /// </summary>
        /// <param name="ret"></param>
        /// <param name="langue"></param>
        /// <returns></returns>
        public bool ConfirmCustomer(retFreedelityCustomer ret, langue langue, bool allowmailing)
        {
            string urlAdd = "customerconfirm/" + _groupid + "/" + ret.Id.ToString();
            string requestBody = "groupid=" + _groupid + "&userid=" + ret.Id.ToString() + "&customerkey=" + ret.CustomerKey + "&lang=" + langue.ToString();
            // Consent flags, email and phone are sent only for a new customer; for an existing one
            // the body carries only the ids, key and language.
            if (ret.IsNew)
            {
                // An email consent is sent only when the service reported that an email exists;
                // otherwise AllowEmail is ignored. The phone consent follows the same rule.
                if (ret.HasEmail)
                {
                    if (ret.AllowEmail)
                        requestBody += "&allowemail=Y";
                    else
                        requestBody += "&allowemail=N";
                }
                if (ret.HasPhone)
                {
                    if (ret.AllowPhone)
                        requestBody += "&allowphone=Y";
                    else
                        requestBody += "&allowphone=N";
                }
                requestBody += "&allowmailing=" + (allowmailing ? "Y" : "N");
                if (!string.IsNullOrEmpty(ret.Email)) requestBody += "&email=" + Uri.EscapeDataString(ret.Email);
                if (!string.IsNullOrEmpty(ret.Phone)) requestBody += "&phone=" + Uri.EscapeDataString(ret.Phone);
            }
            using (var httpResp = SendRequest(urlAdd, "POST", requestBody))
            {
                return httpResp != null;
            }
        }

        /// <summary>
        /// Update email or gsm or both of a freedelity client id
        /// </summary>
        /// <param name="id_freedelity"></param>
        /// <param name="email"></param>
        /// <param name="gsm"></param>
        /// <returns></returns>
        public bool UpdateEmailGsmCustomer(int id_freedelity, string email, string gsm)
        {
            // Updates contact data without changing any consent flag, since every flag is passed
            // on as null.
            return UpdateEmailGsmCustomer(id_freedelity, email, gsm, null, null, null, null);
        }
        public bool UpdateEmailGsmCustomer(int id_freedelity, string email, string gsm, bool? allowEmail, bool? allowPhone, bool? sendEmail, bool? sendSms)
        {
            return UpdateEmailGsmCustomer(id_freedelity, email, gsm, allowEmail, allowPhone, sendEmail, sendSms, null);
        }
        /// <summary>
        /// Each null flag is left out of the body, so the service keeps its current value; true and
        /// false become Y and N. Returns false without sending anything when both email and phone
        /// are empty, and false when the request fails.
        /// </summary>
        public bool UpdateEmailGsmCustomer(int id_freedelity, string email, string gsm, bool? allowEmail, bool? allowPhone, bool? sendEmail, bool? sendSms, bool? allowMailing)
        {
            if (string.IsNullOrEmpty(email) && string.IsNullOrEmpty(gsm)) return false;
            string urlAdd = "customer/" + _groupid + "/" + id_freedelity.ToString();
            string strBody = "groupid=" + _groupid + "&userid=" + id_freedelity.ToString();
            if (!string.IsNullOrEmpty(email)) strBody += "&email=" + Uri.EscapeDataString(email);
            if (!string.IsNullOrEmpty(gsm)) strBody += "&phone=" + Uri.EscapeDataString(gsm);
            if (allowEmail != null) strBody += "&allowemail=" + (Convert.ToBoolean(allowEmail) ? "Y" : "N");
            if (allowPhone != null) strBody += "&allowphone=" + (Convert.ToBoolean(allowPhone) ? "Y" : "N");
            if (sendEmail != null) strBody += "&sendemail=" + (Convert.ToBoolean(sendEmail) ? "Y" : "N");
            if (sendSms != null) strBody += "&sendsms=" + (Convert.ToBoolean(sendSms) ? "Y" : "N");
            if (allowMailing != null) strBody += "&allowmailing=" + (Convert.ToBoolean(allowMailing) ? "Y" : "N");

            using (var httpResp = SendRequest(urlAdd, "PUT", strBody))
            {
                if (httpResp != null) { return true; }
                return false;
            }
        }
        /// <summary>
        /// Ajouter ou modifier un N° TVA pour un client Freedelity
        /// </summary>
        /// <param name="id_freedelity"></param>
        /// <param name="numtva"></param>
        /// <returns></returns>
        public bool UpdatVatNumber(int id_freedelity, string numtva)
        {
            if (string.IsNullOrEmpty(numtva)) return false;
            string urlAdd = "customer/" + _groupid + "/" + id_freedelity.ToString();
            string strBody = "groupid=" + _groupid + "&userid=" + id_freedelity.ToString();
            if (!string.IsNullOrEmpty(numtva)) strBody += "&vat=" + Uri.EscapeDataString(numtva);

            using (var httpResp = SendRequest(urlAdd, "PUT", strBody))
            {
                if (httpResp != null) { return true; }
                return false;
            }
        }

        /// <summary>
        /// Update custom feild
        /// </summary>
        /// <param name="id_freedelity"></param>
        /// <param name="customField1"></param>
        /// <param name="customField2"></param>
        /// <param name="customField3"></param>
        /// <returns></returns>
        public bool UpdateCustomFieldCustomer(int id_freedelity, string customField1, string customField2, string customField3)
        {
            string urlAdd = "customer/" + _groupid + "/" + id_freedelity.ToString();
            string strBody = "groupid=" + _groupid + "&userid=" + id_freedelity.ToString();
            if (!string.IsNullOrEmpty(customField1)) strBody += "&customfield1=" + Uri.EscapeDataString(customField1);
            if (!string.IsNullOrEmpty(customField2)) strBody += "&customfield2=" + Uri.EscapeDataString(customField2);
            if (!string.IsNullOrEmpty(customField3)) strBody += "&customfield3=" + Uri.EscapeDataString(customField3);
            using (var httpResp = SendRequest(urlAdd, "PUT", strBody))
            {
                if (httpResp != null) { return true; }
                return false;
            }
        }

        /// <summary>
        /// Refresh the point of the customer using the Freedelity id 
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="letter"></param>
        /// <returns></returns>
        public bool UpdateCustomerPointWithFreedId(System.Data.DataRow dr, string letter)
        {
            // A table without the points column is treated as nothing to do and returns true
            // without a request; false is returned only when the lookup fails.
            if (dr.Table.Columns.Contains(letter + "_POINTS"))
            {
                var fc = ShearchCustomerWithFreedelityId(Convert.ToInt64(dr[letter + "_ID_FREED"]));
                if (fc != null)
                    MercatorApi.Api.SmartReplace(dr, letter + "_POINTS", fc.Points);
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the given points value for the customer in a PUT; true means the service accepted
        /// the request.
        /// </summary>
        public bool UpdatePointFreedelity(long id_freedelity, int point)
        {

            string urlAdd = "customer/" + _groupid + "/" + id_freedelity.ToString();
            string strBody = "groupid=" + _groupid + "&userid=" + id_freedelity.ToString();
            strBody += string.Format("&points={0}", point);

            using (var httpResp = SendRequest(urlAdd, "PUT", strBody))
            {
                if (httpResp != null) { return true; }
                return false;
            }
        }

        /// <summary>
        /// Gets a full customer record for a sale: it first tries the ID card, and falls back to
        /// the given id when the card gave no positive id. If the card call throws because of an
        /// unsupported reader name, that exception propagates.
        /// </summary>
        public retFreedelityCustomer ShearchOrCreateCustomer(long id_freedelity)
        {
            retFreedelityCustomer record = new retFreedelityCustomer();
            //essayer de lire l'eID
            record = CreateOrUpdateCustomerWithEid();
            if (record == null) record = new retFreedelityCustomer();
            // The passed id is used only when it is neither 0 nor long.MinValue and the card
            // produced no positive id, so a card read always takes precedence.
            if (id_freedelity != 0 && id_freedelity != long.MinValue && record.Id <= 0) record.Id = id_freedelity;

                //aller chercher les infos avec l'id freedelity
            if (record.Id != long.MinValue)
            {
                // The full lookup does not carry the registration flags, so they are copied from
                // the card result to keep ConfirmCustomer working on the returned object.
                retFreedelityCustomer ret = ShearchCustomerWithFreedelityId(record.Id);
                if (ret != null)
                {
                    ret.IsNew = record.IsNew;
                    ret.HasEmail = record.HasEmail;
                    ret.HasPhone = record.HasPhone;
                    ret.CustomerKey = record.CustomerKey;
                }
                return ret;
            }
            else
                return null;
        }
        /// <summary>
        /// Posts a finished sale so the customer earns points, and returns the service's sale id in
        /// the first element and the loyalty value from the reply in the second. Both stay 0 when
        /// the request fails or the status is not OK. The first element is the id DeleteDoc
        /// expects.
        /// </summary>
        public long[] SendDoc(DataRow cli, DataRow pied, DataTable ligne, double point)
        {
            long[] retVal = new long[2];
            // The customer row must have a C_ID_FREED column; it is used in both the path and the
            // body.
            string urlAdd = "sale/" + _storeId + "/" + cli["C_ID_FREED"].ToString();
            StringBuilder sBody = new StringBuilder();
            sBody.AppendFormat("storeid={0}", _storeId);
            sBody.AppendFormat("&userid={0}", cli["C_ID_FREED"]);
            //le montant du point doit etre le montant du HT
            sBody.AppendFormat("&total={0}", MercatorApi.Api.Transform(point, "##########0.00").Replace(".", ",")); //montant sur le quel seront calculer les points
            sBody.AppendFormat("&totalpaid={0}", MercatorApi.Api.Transform(Convert.ToDouble(pied["TOT_TTC_DV"]), "##########0.00").Replace(".", ",")); // montant total de la facture sur le quel observer si il n'y a pas eu de réduction
            sBody.AppendFormat("&remarks={0}", Uri.EscapeDataString(pied["REFERENCE"].ToString()));
            sBody.AppendFormat("&items={0}", 1); // Number of articles 
            //Reference of the sale, must be unique, or data will be overwritten.
            //eg: 337025-CASHDESK_3-235      337025=  MatableId, CASHDESK_3 = Journal, 235 = TICKET NUMBER
            sBody.AppendFormat("&reference={0}{1}{2}", pied["ID"], pied["JOURNAL"], pied["PIECE"]);
            sBody.AppendFormat("&cashregister={0}", pied["TIROIR"]);
            // Product fields are numbered from 1 in row order, so the second row is sent as
            // product_2, product_ref_2 and so on.
            int cptArt = 1;
            foreach (DataRow lig in ligne.Rows)
            {
                //Product name
                sBody.AppendFormat("&product_{0}={1}", cptArt, Uri.EscapeDataString(lig["DESIGNATIO"].ToString()));
                //Id 
                sBody.AppendFormat("&product_ref_{0}={1}", cptArt, Uri.EscapeDataString(lig["ID_ARTICLE"].ToString()));
                sBody.AppendFormat("&product_cat_{0}={1}", cptArt, Uri.EscapeDataString(lig["RAYON"].ToString()));
                sBody.AppendFormat("&product_catref_{0}={1}", cptArt, Uri.EscapeDataString(lig["ID_RAYON"].ToString()));
                // Family, brand and supplier are optional columns; each pair is sent only when the
                // column exists and the row's value is not blank, and FAMILLE and FOURNISSEUR are
                // read only in that case.
                if (ligne.Columns.Contains("ID_FAMIL") && !string.IsNullOrWhiteSpace(lig["ID_FAMIL"].ToString()))
                {
                    sBody.AppendFormat("&product_prodfamily_{0}={1}", cptArt, Uri.EscapeDataString(lig["FAMILLE"].ToString()));
                    sBody.AppendFormat("&product_prodfamilyref_{0}={1}", cptArt, Uri.EscapeDataString(lig["ID_FAMIL"].ToString()));
                }
                sBody.AppendFormat("&product_price_{0}={1}", cptArt, MercatorApi.Api.Transform(Convert.ToDouble(lig["PU"]), "##########0.00").Replace(".", ","));
                sBody.AppendFormat("&product_quantity_{0}={1}", cptArt, MercatorApi.Api.Transform(Convert.ToDouble(lig["Q"]), "##########0.00").Replace(".", ","));
                if (ligne.Columns.Contains("MARQUE") && !string.IsNullOrWhiteSpace(lig["MARQUE"].ToString()))
                {
                    // The brand value is sent both as the brand name and as the brand reference.
                    sBody.AppendFormat("&product_prodbrand_{0}={1}", cptArt, Uri.EscapeDataString(lig["MARQUE"].ToString()));
                    sBody.AppendFormat("&product_prodbrandref_{0}={1}", cptArt, Uri.EscapeDataString(lig["MARQUE"].ToString()));
                }
                if (ligne.Columns.Contains("ID_FOU") && !string.IsNullOrWhiteSpace(lig["ID_FOU"].ToString()))
                {
                    sBody.AppendFormat("&product_prodsupplier_{0}={1}", cptArt, Uri.EscapeDataString(lig["FOURNISSEUR"].ToString()));
                    sBody.AppendFormat("&product_prodsupplierref_{0}={1}", cptArt, Uri.EscapeDataString(lig["ID_FOU"].ToString()));
                }
                cptArt++;
            }
            using (var httpResp = SendRequest(urlAdd, "POST", sBody.ToString()))
            {
                if (httpResp != null)
                {
                    // The reply is parsed only for an OK status; any other success status leaves
                    // both result values at 0.
                    if(httpResp.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        //Decode response
                        var xmlDocument = new System.Xml.XmlDocument();
                        xmlDocument.Load(httpResp.GetResponseStream());
                        var saleNode = xmlDocument.GetElementsByTagName("sale").Item(0);
                        retVal[0] = Convert.ToInt64(saleNode.Attributes["id"].Value);
                        retVal[1] = Convert.ToInt64(saleNode.Attributes["loyalty"].Value);
                    }
                }
                return retVal;
            }
        }
        /// <summary>
        /// Returns the rewards available to the customer, or null on failure.
        /// </summary>
        public List<retFreedelityReward> GetRewards(long id_freedelity)
        {
            string urlAdd = "rewards/" + _groupid + "/" + id_freedelity.ToString();
            List<retFreedelityReward> retVal = null;
            using (var httpResp = SendRequest(urlAdd, "GET", null))
            {
                if (httpResp != null) retVal = DecodeResponseReward(httpResp);
                else
                {
                    // A 404 is taken to mean the customer has no rewards yet: lastError is blanked
                    // so callers do not show it, but the method still returns null, not an empty
                    // list.
                    if (errorCode == System.Net.HttpStatusCode.NotFound)
                    {
                        //Here if no reward are still given by the customer, just deactivated errors
                        lastError = "";
                    }
                }
                return retVal;
            }
        }
        /// <summary>
        /// Turns a reward into a voucher bought by the customer, using the reward's description and
        /// value, and attaches the reward to the result. Returns null when reward is null or the
        /// request fails; a 404 blanks lastError as in GetRewards.
        /// </summary>
        public retFreedelityVoucher GetVoucher(retFreedelityReward reward, long id_freedelity)
        {
            if (reward != null)
            {
                string urlAdd = "voucher/" + _storeId;
                StringBuilder sBody = new StringBuilder();
                sBody.AppendFormat("storeid={0}", _storeId);
                sBody.AppendFormat("&name={0}", Uri.EscapeDataString(reward.Description));
                // Uses the same two-decimal, comma-separated format as the sale amounts, for
                // example 5 becomes 5,00.
                sBody.AppendFormat("&value={0}", MercatorApi.Api.Transform(reward.Valeur, "##########0.00").Replace(".", ","));
                sBody.AppendFormat("&boughtby={0}", id_freedelity);
                using (var httpResp = SendRequest(urlAdd, "POST", sBody.ToString(), true))
                {
                    if (httpResp != null)
                    {
                        retFreedelityVoucher retVal = new retFreedelityVoucher();
                        retVal = DecodeResponseVoucher(httpResp);
                        retVal.Reward = reward;
                        return retVal;
                    }
                    else
                    {
                        if (errorCode == System.Net.HttpStatusCode.NotFound)
                        {
                            //Here if no reward are still given by the customer, just deactivated errors
                            lastError = "";
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Reads one voucher by its numeric id from the voucher API; returns null on failure.
        /// </summary>
        public retFreedelityVoucher GetVoucherById(long id)
        {
            string urlAdd = "voucher/" + id.ToString();
            using (var httpResp = SendRequest(urlAdd, "GET", null, true))
            {
                if (httpResp != null) return DecodeResponseVoucher(httpResp);
            }
            return null;
        }
        /// <summary>
        /// Looks up a voucher by its printed barcode within the group; the barcode is placed in the
        /// path as given.
        /// </summary>
        public retFreedelityVoucher GetVoucherByBareCode(string barecode)
        {
            string urlAdd = "voucherbybarcode/" + _groupid + "/" + barecode;
            using (var httpResp = SendRequest(urlAdd, "GET", null, true))
            {
                if (httpResp != null) return DecodeResponseVoucher(httpResp);
            }
            return null;
        }
        /// <summary>
        /// Lists the customer's active vouchers; returns an empty list when the reply holds none,
        /// or null on failure.
        /// </summary>
        public List<retFreedelityVoucher> GetVoucherByIdFreedelity(long id_freedelity)
        {
            string urlAdd = "vouchersactivesuser/" + _groupid + "/" + id_freedelity.ToString();
            using (var httpResp = SendRequest(urlAdd, "GET", null, true))
            {
                if (httpResp != null) return DecodeResponseVouchers(httpResp);
            }
            return null;
        }
        /// <summary>
        /// Records a usage of the voucher for the given amount at this store, with the amount
        /// formatted like the sale totals; true when the service accepted it.
        /// </summary>
        public bool UseVoucher(long id, double valeur)
        {
            string urlAdd = "usage/" + id.ToString();
            StringBuilder sBody = new StringBuilder();
            sBody.AppendFormat("voucherid={0}", id);
            sBody.AppendFormat("&store={0}", _storeId);
            sBody.AppendFormat("&value={0}", MercatorApi.Api.Transform(valeur, "##########0.00").Replace(".", ","));
            using (var httpResp = SendRequest(urlAdd, "POST", sBody.ToString(), true))
            {
                return httpResp != null;
            }
        }
        /// <summary>
        /// Uses the customer path, not the voucher API, to apply the voucher id as a reward for
        /// this customer at this store.
        /// </summary>
        public bool ApplyVoucher(long id_freedelity, long id_voucher)
        {
            string urlAdd = "usereward/" + _storeId + "/" + id_freedelity.ToString();
            StringBuilder sBody = new StringBuilder();
            sBody.AppendFormat("storeid={0}", _storeId);
            sBody.AppendFormat("&userid={0}", id_freedelity);
            sBody.AppendFormat("&id={0}", id_voucher);
            using (var httpResp = SendRequest(urlAdd, "POST", sBody.ToString()))
            {
                return httpResp != null;
            }
        }
        /// <summary>
        /// Deletes a sale by the id returned in the first element of SendDoc.
        /// </summary>
        public bool DeleteDoc(long id)
        {
            string urlAdd = "sale/" + id.ToString();
            using (var httpResp = SendRequest(urlAdd, "DELETE", null))
            {
                return httpResp != null;
            }
        }
        /// <summary>
        /// Deletes a voucher through the voucher API; true when the service accepted the request.
        /// </summary>
        public bool DeleteVoucher(long id)
        {
            string urlAdd = "voucher/" + id.ToString();
            using (var httpResp = SendRequest(urlAdd, "DELETE", null, true))
            {
                return httpResp != null;
            }
        }
        #region Private functions
        /// <summary>
        /// Parses the reply and decodes its first customer element; a reply with no customer
        /// element passes null on and fails inside the node decoder.
        /// </summary>
        private retFreedelityCustomer DecodeResponseShearch(System.Net.Http.HttpResponseMessage ClientResp)
        {
            var xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(ClientResp.GetResponseStream());
            var customerNode = xmlDocument.GetElementsByTagName("customer").Item(0);
            return DecodeResponseShearch(customerNode);

        }
        /// <summary>
        /// Decodes every customer element in document order; no element gives an empty list.
        /// </summary>
        private List<retFreedelityCustomer> DecodeResponseShearchCustomers(System.Net.Http.HttpResponseMessage ClientResp)
        {
            var xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(ClientResp.GetResponseStream());
            var customerNodes = xmlDocument.GetElementsByTagName("customer");
            var vals = new List<retFreedelityCustomer>();
            foreach (XmlNode customerNode in customerNodes)
                vals.Add(DecodeResponseShearch(customerNode));
            return vals;
        }

        /// <summary>
        /// Maps one customer element to a result object. Most attributes are optional: a missing
        /// text attribute gives null, a missing flag gives false, and a missing date goes through
        /// Convert.ToDateTime(null), which gives DateTime.MinValue.
        /// </summary>
        private retFreedelityCustomer DecodeResponseShearch(XmlNode node)
        {
            retFreedelityCustomer ret = new retFreedelityCustomer();
            ret.Id = MercatorApi.Api.ConvertToInt64(node.Attributes["id"]?.Value);
            ret.Name = node.Attributes["name"]?.Value;
            ret.FirstName = node.Attributes["firstname"]?.Value;
            ret.Sex = node.Attributes["sex"]?.Value;
            ret.BirthDate = Convert.ToDateTime(node.Attributes["birthdate"]?.Value);
            ret.Remarks = node.Attributes["remarks"]?.Value;
            ret.AllowPhone = node.Attributes["allowphone"]?.Value == "Y";
            ret.AllowMailing = node.Attributes["allowmailing"]?.Value == "Y";
            ret.AllowEmail = node.Attributes["allowemail"]?.Value == "Y";
            ret.LastBought = Convert.ToDateTime(node.Attributes["lastbought"]?.Value);
            ret.Joined = Convert.ToDateTime(node.Attributes["joined"]?.Value);
            var wk = node.Attributes["phone"];
            if (wk != null) ret.Phone = wk.Value;
            wk = node.Attributes["email"];
            if (wk != null)
            {
                ret.Email = wk.Value;
                // The email error count is read only when an email attribute exists, so customers
                // without email keep the default count.
                ret.EmailErrors = MercatorApi.Api.ConvertToInt32(node.Attributes["emailerrors"]?.Value);
            }
            ret.City = node.Attributes["city"]?.Value;
            ret.Postal = node.Attributes["postal"]?.Value;
            wk = node.Attributes["street"];
            if (wk != null)
                ret.Street = node.Attributes["street"].Value;
            wk = node.Attributes["box"];
            if (wk != null)
                ret.Box = node.Attributes["box"].Value;
            wk = node.Attributes["number"];
            if (wk != null)
                ret.Number = node.Attributes["number"].Value;
            ret.CustomField1 = node.Attributes["customfield1"]?.Value;
            ret.CustomField2 = node.Attributes["customfield2"]?.Value;
            ret.CustomField3 = node.Attributes["customfield3"]?.Value;
            // The lang attribute is required: it is read without a null check and parsed with
            // Enum.Parse, which throws for any code outside the enum. Upper-casing lets fr map to
            // FR.
            ret.Lang = (langue)Enum.Parse(typeof(langue), node.Attributes["lang"].Value.ToUpper());
            ret.Loyalty = node.Attributes["loyalty"]?.Value;
            ret.Vat = node.Attributes["vat"]?.Value;
            ret.Company = node.Attributes["company"]?.Value;
            ret.Source = node.Attributes["source"]?.Value;
            ret.CardNumber = node.Attributes["cardnumber"]?.Value;
            ret.Country = node.Attributes["country"]?.Value;
            wk = node.Attributes["parent"];
            if (wk != null)
                ret.Parent = MercatorApi.Api.ConvertToInt64(node.Attributes["parent"].Value);
            // Points go through ConvertToInt32, so this value is what
            // UpdateCustomerPointWithFreedId writes into the POS row.
            ret.Points = MercatorApi.Api.ConvertToInt32(node.Attributes["points"]?.Value);
            ret.SendEmail = node.Attributes["sendemail"]?.Value == "Y";
            ret.SendSms = node.Attributes["sendsms"]?.Value == "Y";
            ret.SendMail = node.Attributes["sendmail"]?.Value == "Y";
            return ret;
        }
        /// <summary>
        /// Builds the reward list and then drops language-neutral duplicates. All listed attributes
        /// must be present; language and value fall back to XX and 0 instead of throwing.
        /// </summary>
        private List<retFreedelityReward> DecodeResponseReward(System.Net.Http.HttpResponseMessage ClientResp)
        {
            var xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(ClientResp.GetResponseStream());
            List<retFreedelityReward> ret = new List<retFreedelityReward>();
            var rewardNodes = xmlDocument.GetElementsByTagName("reward");
            foreach (XmlNode rewardNode in rewardNodes)
            {
                var fr = new retFreedelityReward();
                fr.Id = Convert.ToInt64(rewardNode.Attributes["id"].Value);
                langue lang;
                if (!Enum.TryParse(rewardNode.Attributes["langacronym"].Value.ToUpper(), out lang)) lang = langue.XX;
                fr.Lang = lang;
                fr.Description = rewardNode.Attributes["description"].Value;
                fr.Points = MercatorApi.Api.ConvertToInt32(rewardNode.Attributes["points"].Value);
                Double wk;
                // Only digits and a decimal point are accepted in invariant culture, so 12.5 gives
                // 12.5, while a negative sign or a thousands separator makes the parse fail and
                // gives 0.
                if (!double.TryParse(rewardNode.Attributes["value"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out wk)) wk = 0.0;
                fr.Valeur = wk;
                fr.Reference = rewardNode.Attributes["reference"].Value;
                ret.Add(fr);
            }
            //if specific langage exists in the list, removed the default
            foreach (var rem in ret.Where(r => r.Lang == langue.XX && ret.Any(r2 => r.Id == r2.Id && r.Lang != r2.Lang)).ToList())
                ret.Remove(rem);
            return ret;
        }

        /// <summary>
        /// Decodes the first voucher element; every attribute read here must exist, or a
        /// NullReferenceException is thrown. The numeric values use the same decimal-point parse as
        /// rewards, and TryParse sets 0 when parsing fails, so a bad amount gives 0.
        /// </summary>
        private retFreedelityVoucher DecodeResponseVoucher(System.Net.Http.HttpResponseMessage ClientResp)
        {
            Double wkDbl;
            var xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(ClientResp.GetResponseStream());
            var voucherNode = xmlDocument.GetElementsByTagName("voucher").Item(0);
            retFreedelityVoucher ret = new retFreedelityVoucher();
            ret.Id = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["id"].Value);
            ret.Name = voucherNode.Attributes["name"].Value;
            ret.Storeissueer = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["storeissuer"].Value);
            ret.Boughtby = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["boughtby"].Value);
            ret.Owner = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["owner"].Value);
            ret.Template = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["template"].Value);
            // Dates are converted with Convert.ToDateTime, which follows the current culture's
            // date format.
            ret.Created = Convert.ToDateTime(voucherNode.Attributes["created"].Value);
            ret.Validitybegin = Convert.ToDateTime(voucherNode.Attributes["validitybegin"].Value);
            ret.Validityend = Convert.ToDateTime(voucherNode.Attributes["validityend"].Value);
            double.TryParse(voucherNode.Attributes["minpurchase"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out wkDbl);
            ret.Minpurchase = wkDbl;
            ret.Partialauthorized = voucherNode.Attributes["partialauthorized"].Value == "Y";
            ret.Barcode = voucherNode.Attributes["barcode"].Value;
            double.TryParse(voucherNode.Attributes["value"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out wkDbl);
            ret.Valeur = wkDbl;
            double.TryParse(voucherNode.Attributes["balance"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out wkDbl);
            ret.Balance = wkDbl;
            ret.Userdata1 = voucherNode.Attributes["userdata1"].Value;
            ret.Userdata2 = voucherNode.Attributes["userdata2"].Value;
            ret.Userdata3 = voucherNode.Attributes["userdata3"].Value;
            ret.Isvalid = voucherNode.Attributes["isvalid"].Value == "Y";
            return ret;
        }
        /// <summary>
        /// Decodes every voucher element in the reply in document order, with the same attribute
        /// rules as the single-voucher decoder; no element gives an empty list.
        /// </summary>
        private List<retFreedelityVoucher> DecodeResponseVouchers(System.Net.Http.HttpResponseMessage ClientResp)
        {
            double WkDbl = 0.0;
            var xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(ClientResp.GetResponseStream());
            var vouchersNode = xmlDocument.GetElementsByTagName("voucher");
            var retvalues = new List<retFreedelityVoucher>();
            foreach (XmlNode voucherNode in vouchersNode)
            {
                retFreedelityVoucher ret = new retFreedelityVoucher();
                ret.Id = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["id"].Value);
                ret.Name = voucherNode.Attributes["name"].Value;
                ret.Storeissueer = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["storeissuer"].Value);
                ret.Boughtby = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["boughtby"].Value);
                ret.Owner = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["owner"].Value);
                ret.Template = MercatorApi.Api.ConvertToInt64(voucherNode.Attributes["template"].Value);
                ret.Created = Convert.ToDateTime(voucherNode.Attributes["created"].Value);
                ret.Validitybegin = Convert.ToDateTime(voucherNode.Attributes["validitybegin"].Value);
                ret.Validityend = Convert.ToDateTime(voucherNode.Attributes["validityend"].Value);
                double.TryParse(voucherNode.Attributes["minpurchase"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out WkDbl);
                ret.Minpurchase = WkDbl;
                ret.Partialauthorized = voucherNode.Attributes["partialauthorized"].Value == "Y";
                ret.Barcode = voucherNode.Attributes["barcode"].Value;
                double.TryParse(voucherNode.Attributes["value"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out WkDbl);
                ret.Valeur = WkDbl;
                double.TryParse(voucherNode.Attributes["balance"].Value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out WkDbl);
                ret.Balance = WkDbl;
                ret.Userdata1 = voucherNode.Attributes["userdata1"].Value;
                ret.Userdata2 = voucherNode.Attributes["userdata2"].Value;
                ret.Userdata3 = voucherNode.Attributes["userdata3"].Value;
                retvalues.Add(ret);
            }
            return retvalues;
        }



        /// <summary>
        /// Sends one request and returns the response when the server reports success, or null when
        /// it reports failure with content or no response was obtained. The caller owns the
        /// returned response and disposes it through its using block.
        /// </summary>
        private System.Net.Http.HttpResponseMessage SendRequest(string serviceURL, string httpMethod, string requestBody, bool voucher = false, string pattern = "")
        {
            System.Net.ServicePointManager.Expect100Continue = false;
            var urlBaseCurrent = (voucher ? _urlBaseVoucher : _urlBaseFreedelity);
            // The key always travels in the query string; pattern is appended only when not blank,
            // and callers must escape it themselves.
            var client = DalsaTia.HttpClient.Create(urlBaseCurrent + serviceURL + "?key=" + _key + (!string.IsNullOrWhiteSpace(pattern) ? "&pattern=" + pattern : ""));
            client.Method = httpMethod;
            int freedTo;
            // An optional FREEDTO setting gives the timeout in seconds, and it is applied only
            // when it parses as a positive integer. For example, 30 gives 30 * 1000 = 30000, while
            // 0 or text keeps the client's default.
            if (MercatorController.Globals._params != null)
            {
                if (MercatorController.Globals._params.ContainsKey("FREEDTO"))
                {
                    if (Int32.TryParse(MercatorController.Globals._params["FREEDTO"], out freedTo) && freedTo > 0)
                        client.Timeout = freedTo * 1000;
                }
            }
            using (var requestMsg = new System.Net.Http.HttpRequestMessage(client.method, client.url))
            {
                // Authorisation
                if (!string.IsNullOrEmpty(_key))
                    requestMsg.Headers.Add("key", _key);


                if (!string.IsNullOrEmpty(requestBody))
                {
                    System.Net.Http.HttpContent contentPost = new System.Net.Http.StringContent(requestBody, Encoding.UTF8, "application/xml");
                    requestMsg.Content = contentPost;
                }
                System.Net.Http.HttpResponseMessage httpResponse = null;
                try
                {
                    httpResponse = client.Send(requestMsg);
                    // On failure, the server's body becomes lastError and the status becomes
                    // errorCode before returning null; this is what GetRewards and GetVoucher
                    // check for a 404.
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        if (httpResponse.Content != null)
                        {
                            using (var message = new System.IO.StreamReader(httpResponse.Content.ReadAsStream()))
                            {
                                lastError = message.ReadToEnd();
                                errorCode = httpResponse.StatusCode;
                                return null;
                            }
                        }
                    }
                    httpResponse.EnsureSuccessStatusCode();
                }
                catch (Exception exp)
                {
                    lastError = exp.Message;
                }

                // When nothing was received and no message was recorded, a localised
                // cannot-connect message chosen for the current UI language is stored instead.
                if (httpResponse == null && string.IsNullOrEmpty(lastError))
                {
                    lastError = string.Format(MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue, "Impossible to connect to \"{0}\" server!", "Onmogelijk een verbinding te maken met \"{0}\" server!", "Impossible de se connecter au serveur \"{0}\" !"), "Freedelity");
                    return null;
                }
                return httpResponse;
            }
        }

        /// <summary>
        /// No resources are held between calls, since every response is disposed by the method that
        /// sent the request.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
