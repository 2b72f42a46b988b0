/*
 * Interprets the stored Peppol payload of a received message. ParseContent decodes the bytes as
 * UTF-8, finds the Invoice or CreditNote element anywhere in the tree, and reloads it as a
 * document of its own. It then normalizes prefixes through CleanXmlDocument and extracts
 * references and party VAT numbers. On request through ParseContentEnum flags it also extracts
 * party names, the embedded PDF and the raw text. ChangeTypeLib builds a display label and calls
 * ParseContent to add a party name; StandardBusinessDocumentHeader finds the envelope header, and
 * CreateXmlFile saves a document under ParentId. XML load failures come back as message text
 * rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using MercatorApi;
using Newtonsoft.Json;
using ValreZo;
using P = MercatorController;
namespace BranoTor
{
    public partial class ReceivedDoc
    {



        /// <summary>
        /// Namespace URIs bound to the fixed cac and cbc prefixes in CleanXmlDocument. Every XPath
        /// in this class uses those prefixes, so lookups match by these URIs whatever prefix the
        /// document itself declares.
        /// </summary>
        public const string CAC_URI = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public const string CBC_URI = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

        /// <summary>
        /// Status codes that InvoiceStatusCodeLib turns into labels; _none is the unspecified
        /// state.
        /// </summary>
        public enum InvoiceStatusCode
        {
            _none, AB, AP, RE, IP, UQ, CA, PD
        }

        /// <summary>
        /// Builds a display label for ChangeType through Api.Iif_langue. With legislat "FR" and
        /// French, credit notes read "Avoir" and self-billing labels use "Auto-facturation". For
        /// invoices and credit notes the payload is parsed first to find a party name, so each such
        /// call costs a full XML parse.
        /// </summary>
        public string ChangeTypeLib(ApiLangues langue, string legislat)
        {
            string AddText = "";
            // Ordinary documents get the supplier's name and self-billing ones the customer's. If
            // parsing fails, the result holds only Error, the name is null and AddText stays
            // empty.
            if ((this.IsInvoiceOrCreditNote) && (!this.IsSelfBilling))
            {
                var pcRet = this.ParseContent(langue, ParseContentEnum.WithSupplierName);
                if (!string.IsNullOrWhiteSpace(pcRet.SupplierName))
                {
                    AddText = " : " + pcRet.SupplierName;
                }
            }
            else if ((this.IsInvoiceOrCreditNote) && (this.IsSelfBilling))
            {
                var pcRet = this.ParseContent(langue, ParseContentEnum.WithCustomerName);
                if (!string.IsNullOrWhiteSpace(pcRet.CustomerName))
                {
                    AddText = " : " + pcRet.CustomerName;
                }
            }
            // Example: INVOICE_RECEIVED in English with supplier name "Foo" gives "Invoice : Foo";
            // with no name found it gives "Invoice".
            switch (ChangeType)
            {
                case "TRANSPORT_ACK_RECEIVED":
                    return Api.Iif_langue(langue, "Acknowledgment of sending", "Bevestiging van verzending", "Accusé de réception d'envoi");
                case "INVOICE_RESPONSE_RECEIVED":
                    return Api.Iif_langue(langue, "Invoice response", "Antwoord op factuur", "Réponse sur facture");
                case "MLR_RECEIVED":
                    return "Message Level Response";
                case "INVOICE_RECEIVED":
                    return Api.Iif_langue(langue, "Invoice", "Factuur", "Facture") + AddText;
                case "CREDIT_NOTE_RECEIVED":
                    return Api.Iif_langue(langue, "Credit note", "Creditnota", ((langue == ApiLangues.F) && (legislat == "FR")) ? "Avoir" : "Note de crédit") + AddText;
                case "SELF_BILLING_INVOICE_RECEIVED":
                    if ((legislat == "FR") && (langue == ApiLangues.F))
                        return "Facture Auto-facturation";
                    else
                        return Api.Iif_langue(langue, "Self-Billing-Rechnung", "Self-billing invoice", "Self Billing factuur", "Facture Self Billing");
                case "SELF_BILLING_CREDIT_NOTE_RECEIVED":
                    if ((legislat == "FR") && (langue == ApiLangues.F))
                        return "Avoir Auto-facturation";
                    else
                        return Api.Iif_langue(langue, "Self-Billing-Gutschrift", "Self-billing credit note", "Self Billing creditnota", "Note de crédit Self Billing");
                // An unrecognized change type is shown as its raw text; null or empty gives
                // "Unknown type".
                default:
                    return string.IsNullOrEmpty(ChangeType) ? "Unknown type" : ChangeType;
            }
        }



        /// <summary>
        /// Result of ParseContent. On failure only Error and possibly RawContent are set; otherwise
        /// it holds the reloaded payload document and the extracted fields. Names, Pdf and
        /// RawContent are filled only when the matching ParseContentEnum flag was passed.
        /// </summary>
        public class ParseContentRet
        {
            public XmlDocument XmlDoc { get; internal set; }
            /// <summary>
            /// BaseNode belongs to the first, full document, not to XmlDoc, so the prefix and
            /// comment changes CleanXmlDocument makes do not appear on it.
            /// </summary>
            public XmlNode BaseNode { get; internal set; }
            /// <summary>
            /// Index of the Invoice/CreditNote element among XmlDoc's top-level children, normally
            /// 1 because the XML declaration is child 0. Every relative XPath lookup starts from
            /// this child.
            /// </summary>
            public int N_base_node { get; internal set; }
            /// <summary>
            /// Evaluates a relative XPath from the payload root with the cac/cbc namespace manager.
            /// </summary>
            public IEnumerable<XmlNode> XmlSelectNodes(string xmlPath) => XmlDoc.ChildNodes[N_base_node].SelectNodes(xmlPath, XmlNamespaceManager).Cast<XmlNode>();
            public XmlNamespaceManager XmlNamespaceManager { get; internal set; }
            public byte[] Pdf { get; internal set; }
            public string PdfFileName { get; internal set; }
            public string SupplierName { get; internal set; }
            public string CustomerName { get; internal set; }
            public string BuyerReference { get; internal set; }
            public string Reference { get; internal set; }
            public bool IsCreditNote { get; internal set; }
            public bool IsSelfBilling { get; internal set; }
            public string Error { get; internal set; }
            public string RawContent { get; internal set; }
            public string SupplierEndpointId { get; internal set; }
            public string SupplierRegistrationName { get; internal set; }
            public string SupplierVatNo { get; internal set; }
            public string CustomerVatNo { get; internal set; }
        }

        /// <summary>
        /// Bit flags, combinable with |, that ask ParseContent for optional extraction work; None
        /// keeps only the fields it always computes.
        /// </summary>
        [Flags]
        public enum ParseContentEnum
        {
            None = 0, WithSupplierName = (1 << 0), WithPdf = (1 << 1), WithRawContent = (1 << 2), WithCustomerName = (1 << 3)
        }

        /// <summary>
        /// Saves xmlDoc as PeppolBox_&lt;ParentId&gt;.xml in Api.TmpDirectory(), replacing any
        /// earlier file of that name. It returns false with error set when ParentId is empty or
        /// saving throws. fileName is then null in the first case and the attempted path in the
        /// second.
        /// </summary>
        public bool CreateXmlFile(XmlDocument xmlDoc, out string fileName, out string error)
        {
            if (this.ParentId == Guid.Empty)
            {
                error = "ParentId is empty !";
                fileName = null;
                return false;
            }
            error = null;
            fileName = Path.Combine(Api.TmpDirectory(), "PeppolBox_" + this.ParentId.ToString() + ".xml");
            try
            {
                // A failure to delete the old file is reported the same way as a save failure,
                // prefixed with the path.
                if (File.Exists(fileName))
                    File.Delete(fileName);
                xmlDoc.Save(fileName);
                return true;
            }
            catch (Exception ex)
            {
                error = fileName + " : " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// True only for these four exact, case-sensitive change types, which carry a UBL invoice
        /// or credit note; acknowledgments and responses give false.
        /// </summary>
        public bool IsInvoiceOrCreditNote
        {
            get
            {
                return (ChangeType == "INVOICE_RECEIVED"
                    || ChangeType == "CREDIT_NOTE_RECEIVED"
                    || ChangeType == "SELF_BILLING_INVOICE_RECEIVED"
                    || ChangeType == "SELF_BILLING_CREDIT_NOTE_RECEIVED");
            }
        }

        /// <summary>
        /// Based only on the SELF_BILLING_ prefix of ChangeType; a null ChangeType gives false
        /// through the null-conditional and == true. ParseContentRet.IsSelfBilling instead reads
        /// the payload's ProfileID.
        /// </summary>
        public bool IsSelfBilling
        {
            get
            {
                return this.ChangeType?.StartsWith("SELF_BILLING_") == true;
            }
        }



        /// <summary>
        /// Returns the label for a status code, passing German, English, Dutch and French texts to
        /// the four-text Iif_langue form. A value outside the enum, e.g. (InvoiceStatusCode)99,
        /// throws ApplicationException.
        /// </summary>
        public static string InvoiceStatusCodeLib(InvoiceStatusCode code, ApiLangues langue)
        {
            switch (code)
            {
                case InvoiceStatusCode._none: return Api.Iif_langue(langue, "Unbestimmt", "Unspecified", "Onbepaald", "Indéterminé");
                case InvoiceStatusCode.AB: return Api.Iif_langue(langue, "Nachrichtenbestätigung", "Message acknowledgement", "Berichtbevestiging", "Accusé de réception");
                case InvoiceStatusCode.AP: return Api.Iif_langue(langue, "Akzeptiert", "Accepted", "Geaccepteerd", "Accepté");
                case InvoiceStatusCode.RE: return Api.Iif_langue(langue, "Abgelehnt", "Rejected", "Afgewezen", "Rejeté");
                case InvoiceStatusCode.IP: return Api.Iif_langue(langue, "In Bearbeitung", "In process", "In proces", "En cours");
                case InvoiceStatusCode.UQ: return Api.Iif_langue(langue, "Warten auf zusätzliche Informationen", "Waiting additional information", "In afwachting van aanvullende informatie", "En attente d'informations complémentaires");
                case InvoiceStatusCode.CA: return Api.Iif_langue(langue, "Unter Vorbehalt akzeptiert", "Conditionally accepted", "Voorwaardelijk aanvaard", "Accepté sous condition");
                case InvoiceStatusCode.PD: return Api.Iif_langue(langue, "Bezahlt", "Paid", "Betaald", "Payé");
                default: throw new ApplicationException($"Unknown InvoiceStatusCode : {code} !");
            }
        }

        /// <summary>
        /// Returns a namespace manager mapping cac and cbc to the UBL URIs, and rewrites the
        /// document in place. All comments are removed. Elements that use another prefix bound to
        /// those URIs are renamed to cac/cbc, except elements named Invoice or CreditNote.
        /// </summary>
        public static XmlNamespaceManager CleanXmlDocument(XmlDocument xmlDoc)
        {
            var xmlNamespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlNamespaceManager.AddNamespace("cac", CAC_URI);
            xmlNamespaceManager.AddNamespace("cbc", CBC_URI);
            // ToList takes a snapshot of the comment nodes before removal, so the selection is not
            // altered while it is being enumerated.
            foreach (var n in xmlDoc.SelectNodes("//comment()").Cast<XmlNode>().ToList())
                n.ParentNode.RemoveChild(n);
            var namespaces = Api.NameSpacesFromXmlDocument(xmlDoc);
            // Only the first other prefix per URI is taken. For example, a document declaring
            // xmlns:ns2 for CAC_URI has its ns2 elements renamed to cac, while one that uses only
            // cac gives null and is left alone.
            var cacPrefix = namespaces.FirstOrDefault(p => p.Prefix != "cac" && p.Uri == CAC_URI)?.Prefix;
            var cbcPrefix = namespaces.FirstOrDefault(p => p.Prefix != "cbc" && p.Uri == CBC_URI)?.Prefix;
            if (cacPrefix != null)
                xmlDoc.FindNodesRecursive(n => (!n.LocalName.EqualsOr("Invoice", "CreditNote")) && n.Prefix == cacPrefix).ToList().ForEach(n => n.Prefix = "cac");
            if (cbcPrefix != null)
                xmlDoc.FindNodesRecursive(n => (!n.LocalName.EqualsOr("Invoice", "CreditNote")) && n.Prefix == cbcPrefix).ToList().ForEach(n => n.Prefix = "cbc");
            return xmlNamespaceManager;
        }

        /// <summary>
        /// Tries the supplier's PartyTaxScheme CompanyID, PartyLegalEntity CompanyID,
        /// PartyIdentification ID and EndpointID in that order, using the first node's text for
        /// each. It returns the first value accepted by xCheckVatNo, or null when none passes.
        /// xCheckVatNo takes the value by ref, so the returned text is whatever it leaves there.
        /// </summary>
        public static string SupplierVatNoFromXml(XmlDocument xmlDoc, XmlNamespaceManager xmlNamespaceManager, int n_base_node)
        {
            string[] xPaths = {
                                    "cac:AccountingSupplierParty/cac:Party/cac:PartyTaxScheme/cbc:CompanyID",
                                    "cac:AccountingSupplierParty/cac:Party/cac:PartyLegalEntity/cbc:CompanyID",
                                    "cac:AccountingSupplierParty/cac:Party/cac:PartyIdentification/cbc:ID",
                                    "cac:AccountingSupplierParty/cac:Party/cbc:EndpointID"
                                                               };
            foreach (string xPath in xPaths)
            {
                // Paths are relative to the top-level child at n_base_node, so the caller must
                // pass the index ParseContent found for the Invoice/CreditNote root.
                string vatNo = xmlDoc.ChildNodes[n_base_node].SelectNodes(xPath, xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault()?.InnerText;
                if ((!string.IsNullOrEmpty(vatNo)) && P.xFunctions.xCheckVatNo(ref vatNo, false, true))
                    return vatNo;
            }
            return null;
        }
        /// <summary>
        /// Same ordered search and check as SupplierVatNoFromXml, applied to
        /// AccountingCustomerParty.
        /// </summary>
        public static string CustomerVatNoFromXml(XmlDocument xmlDoc, XmlNamespaceManager xmlNamespaceManager, int n_base_node)
        {
            string[] xPaths = {
                                    "cac:AccountingCustomerParty/cac:Party/cac:PartyTaxScheme/cbc:CompanyID",
                                    "cac:AccountingCustomerParty/cac:Party/cac:PartyLegalEntity/cbc:CompanyID",
                                    "cac:AccountingCustomerParty/cac:Party/cac:PartyIdentification/cbc:ID",
                                    "cac:AccountingCustomerParty/cac:Party/cbc:EndpointID"
                                                               };
            foreach (string xPath in xPaths)
            {
                string vatNo = xmlDoc.ChildNodes[n_base_node].SelectNodes(xPath, xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault()?.InnerText;
                if ((!string.IsNullOrEmpty(vatNo)) && P.xFunctions.xCheckVatNo(ref vatNo, false, true))
                    return vatNo;
            }
            return null;
        }




        /// <summary>
        /// Loads the whole raw payload and returns the first element with local name
        /// StandardBusinessDocumentHeader at any depth, whatever its prefix. A malformed document
        /// or a missing header gives a null node and a localized message followed by the exception
        /// text.
        /// </summary>
        public (XmlNode upaNode, string messageNotValid) StandardBusinessDocumentHeader(ApiLangues langue)
        {
            string xmlContent = System.Text.Encoding.UTF8.GetString(this.PeppolFileContent);
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlContent);
                var xNodes = xmlDoc.FindNodesRecursive(n => n.LocalName == "StandardBusinessDocumentHeader");
                // This ApplicationException is caught by the general handler below, so a missing
                // header is reported as an incorrect format.
                if (!xNodes.Any())
                    throw new ApplicationException("Node \"StandardBusinessDocumentHeader\" not found in raw message!");
                return (xNodes.First(), null);
            }
            catch (XmlException eXml)
            {
                return (null, Api.Iif_langue(langue, "Incorrect format!", "Ongeldig formaat!", "Format incorrect !") + " !\r\n1 : " + eXml.Message + (eXml.InnerException != null ? "\r\n" + eXml.InnerException.Message : ""));
            }
            catch (Exception ex)
            {
                return (null, Api.Iif_langue(langue, "Incorrect format!", "Ongeldig formaat!", "Format incorrect !") + " !\r\n1 : " + ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Parses with no optional flags, so no names, PDF or raw text are returned.
        /// </summary>
        public ParseContentRet ParseContent(ApiLangues langue)
            => ParseContent(langue, ParseContentEnum.None);
        public ParseContentRet ParseContent(ApiLangues langue, ParseContentEnum parseContent)
        {
            // Any change type other than the two invoice types starts the search with CreditNote.
            string typeName = (ChangeType.EqualsOr("INVOICE_RECEIVED", "SELF_BILLING_INVOICE_RECEIVED")) ? "Invoice" : "CreditNote";
            string xmlContent = System.Text.Encoding.UTF8.GetString(this.PeppolFileContent);
            XmlNode dataNode;
            String xmltext;
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlContent);
                // The search is by local name over the whole tree, so the payload may sit inside
                // an envelope; the first match is used.
                var xNodes = xmlDoc.FindNodesRecursive(n => n.LocalName == typeName);
                // Le XML peut contenir les deux types, pour cela il n'est pas assez de regarder le CustomizationID
                if ((!xNodes.Any())
                    && (typeName == "Invoice")
                    && xmlDoc.FindNodesRecursive(n => n.LocalName == "CreditNote").Any())
                {
                    // Only the Invoice-to-CreditNote direction is retried; an expected CreditNote
                    // that is missing goes straight to the error below.
                    typeName = "CreditNote";
                    xNodes = xmlDoc.FindNodesRecursive(n => n.LocalName == typeName);
                }
                if (!xNodes.Any())
                    throw new ApplicationException("Node \"" + typeName + "\" not found in raw message!");
                dataNode = xNodes.First();
                xmltext = dataNode.Name;
            }
            catch (XmlException eXml)
            {
                // Errors from this first load are tagged "1 :" and always carry the raw text,
                // whatever the flags.
                return new ParseContentRet { Error = Api.Iif_langue(langue, "Incorrect format!", "Ongeldig formaat!", "Format incorrect !") + " !\r\n1 : " + eXml.Message + (eXml.InnerException != null ? "\r\n" + eXml.InnerException.Message : ""), RawContent = xmlContent };
            }
            catch (Exception ex)
            {
                return new ParseContentRet { Error = Api.Iif_langue(langue, "Incorrect format!", "Ongeldig formaat!", "Format incorrect !") + " !\r\n1 : " + ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""), RawContent = xmlContent };
            }
            // The payload element is serialized again behind an XML declaration and reloaded, so
            // it becomes the root of a document of its own, apart from any envelope.
            var xTxt = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" + dataNode.OuterXml;
            // From here on, RawContent is kept only with WithRawContent; otherwise second-stage
            // errors (tagged "2 :") and the result carry null.
            if (!parseContent.HasFlag(ParseContentEnum.WithRawContent))
                xmlContent = null;
            var xmlDoc2 = new XmlDocument();
            try
            {
                xmlDoc2.LoadXml(xTxt);
            }
            catch (XmlException eXml)
            {
                return new ParseContentRet { Error = Api.Iif_langue(langue, "Incorrect format!", "Ongeldig formaat!", "Format incorrect !") + " !\r\n2 : " + eXml.Message + (eXml.InnerException != null ? "\r\n" + eXml.InnerException.Message : ""), RawContent = xmlContent };
            }
            catch (Exception ex)
            {
                return new ParseContentRet { Error = Api.Iif_langue(langue, "Incorrect format!", "Ongeldig formaat!", "Format incorrect !") + " !\r\n2 : " + ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : ""), RawContent = xmlContent };
            }
            var xmlNamespaceManager = CleanXmlDocument(xmlDoc2);
            // Index 1 is expected because xTxt begins with a declaration, which becomes child 0;
            // index 0 covers a root with nothing before it. Any other layout returns an "Invalid
            // file type" error instead of a partly filled result.
            int n_base_node = 0;
            if ((xmlDoc2.ChildNodes.Count >= 2) && (xmlDoc2.ChildNodes[1].LocalName == typeName))
                n_base_node = 1;
            else if ((xmlDoc2.ChildNodes.Count >= 1) && (xmlDoc2.ChildNodes[0].LocalName == typeName))
                n_base_node = 0;
            else
                return new ParseContentRet { Error = Api.Iif_langue(langue, "Invalid file type !", "Ongeldig bestand type !", "Type de fichier incorrect !") + "\r\nInvoice / CreditNote node not found at position 0 or 1!", RawContent = xmlContent };
            var retValue = new ParseContentRet { XmlDoc = xmlDoc2, BaseNode = dataNode, N_base_node = n_base_node, XmlNamespaceManager = xmlNamespaceManager, RawContent = xmlContent };
            // Credit-note status is read from the reloaded root, so it follows the
            // Invoice-to-CreditNote switch above rather than ChangeType.
            retValue.IsCreditNote = (xmlDoc2.ChildNodes[n_base_node].LocalName == "CreditNote");
            retValue.BuyerReference = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:BuyerReference", xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault()?.InnerText;
            // Self-billing here means the ProfileID text contains ":selfbilling:"; a missing
            // ProfileID gives false.
            retValue.IsSelfBilling = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:ProfileID", xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault()?.InnerText?.Contains(":selfbilling:") == true;
            // Invoices take the order reference, and credit notes the ID of the invoice they refer
            // to; either stays null when the element is absent.
            if (!retValue.IsCreditNote)
                retValue.Reference = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:OrderReference/cbc:ID", xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault()?.InnerText;
            else
                retValue.Reference = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:BillingReference/cac:InvoiceDocumentReference/cbc:ID", xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault()?.InnerText;
            // The endpoint is stored as schemeID:value when the attribute exists, e.g. schemeID
            // "X" and text "123" give "X:123"; otherwise it is the bare value.
            var nodeEndpoint = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingSupplierParty/cac:Party/cbc:EndpointID", xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault();
            if (nodeEndpoint != null)
                retValue.SupplierEndpointId = (nodeEndpoint.Attributes["schemeID"] != null ? nodeEndpoint.Attributes["schemeID"].Value + ":" : "") + nodeEndpoint.InnerText;
            retValue.SupplierRegistrationName = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingSupplierParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName", xmlNamespaceManager).Cast<XmlNode>().FirstOrDefault()?.InnerText;
            retValue.SupplierVatNo = SupplierVatNoFromXml(xmlDoc2, xmlNamespaceManager, n_base_node);
            retValue.CustomerVatNo = CustomerVatNoFromXml(xmlDoc2, xmlNamespaceManager, n_base_node);
            // Takes only the first AdditionalDocumentReference whose first embedded object has
            // mimeCode application/pdf, compared without regard to case; the break skips any later
            // attachments.
            if (parseContent.HasFlag(ParseContentEnum.WithPdf))
            {
                foreach (var additionalDocumentReference in xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AdditionalDocumentReference", xmlNamespaceManager).Cast<XmlNode>())
                {
                    var embeddedDocumentBinaryObjects = additionalDocumentReference.SelectNodes("cac:Attachment/cbc:EmbeddedDocumentBinaryObject", xmlNamespaceManager);

                    if ((embeddedDocumentBinaryObjects.Count > 0)
                        && ((embeddedDocumentBinaryObjects[0].Attributes["mimeCode"]?.Value.Equals("application/pdf", StringComparison.InvariantCultureIgnoreCase)) == true))
                    {
                        // The attachment's cbc:ID, passed through Api.CleanRep and Api.ForceExt
                        // with "pdf", becomes the file name; without an ID, Api.NewId() plus
                        // ".pdf" is used.
                        var fileNameNodes = additionalDocumentReference.SelectNodes("cbc:ID", xmlNamespaceManager);
                        if (fileNameNodes.Count > 0)
                            retValue.PdfFileName = Api.ForceExt(Api.CleanRep(fileNameNodes[0].InnerText, true), "pdf");
                        else
                            retValue.PdfFileName = Api.NewId() + ".pdf";
                        // The element text is decoded as Base64. Convert.FromBase64String throws
                        // FormatException on invalid text, and that exception reaches the caller
                        // instead of being turned into Error.
                        retValue.Pdf = Convert.FromBase64String(embeddedDocumentBinaryObjects[0].InnerText);
                        break;
                    }
                }
            }
            // The supplier name is looked up only when the root has a UBLVersionID, or, lacking
            // one, a CustomizationID ending in "billing:3.0". Any UBLVersionID value makes
            // formatType non-null, so only documents with neither get no name.
            if (parseContent.HasFlag(ParseContentEnum.WithSupplierName))
            {
                var ublVersions = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:UBLVersionID", xmlNamespaceManager);
                bool blnIsVersion30 = false;
                if ((ublVersions.Count == 0) && (xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:CustomizationID", xmlNamespaceManager) != null) && (xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:CustomizationID", xmlNamespaceManager).Count > 0) && (xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:CustomizationID", xmlNamespaceManager)[0].InnerText.EndsWith("billing:3.0")))
                    blnIsVersion30 = true;
                string formatType;
                if (blnIsVersion30)
                    formatType = "v30";
                else if ((ublVersions.Count > 0) && (ublVersions[0].InnerText != "2.0"))
                    formatType = "v20";
                else if ((ublVersions.Count > 0) && (ublVersions[0].InnerText != "2.1"))
                    formatType = "v21";
                else
                    formatType = null;
                if (formatType != null)
                {
                    // Name sources in order: PartyName/Name, the same path spelled Partyname
                    // (XPath is case-sensitive), then PartyLegalEntity/RegistrationName. The first
                    // node of the first non-empty set wins.
                    var supplierPartys = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingSupplierParty/cac:Party/cac:PartyName/cbc:Name", xmlNamespaceManager);
                    if (supplierPartys.Count == 0)
                        supplierPartys = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingSupplierParty/cac:Party/cac:Partyname/cbc:Name", xmlNamespaceManager);
                    if (supplierPartys.Count == 0)
                        supplierPartys = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingSupplierParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName", xmlNamespaceManager);
                    if (supplierPartys.Count > 0)
                        retValue.SupplierName = supplierPartys[0].InnerText;
                }
            }
            // Mirrors the supplier-name block, including its gating and fallback order, on
            // AccountingCustomerParty to fill CustomerName.
            if (parseContent.HasFlag(ParseContentEnum.WithCustomerName))
            {
                var ublVersions = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:UBLVersionID", xmlNamespaceManager);
                bool blnIsVersion30 = false;
                if ((ublVersions.Count == 0) && (xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:CustomizationID", xmlNamespaceManager) != null) && (xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:CustomizationID", xmlNamespaceManager).Count > 0) && (xmlDoc2.ChildNodes[n_base_node].SelectNodes("cbc:CustomizationID", xmlNamespaceManager)[0].InnerText.EndsWith("billing:3.0")))
                    blnIsVersion30 = true;
                string formatType;
                if (blnIsVersion30)
                    formatType = "v30";
                else if ((ublVersions.Count > 0) && (ublVersions[0].InnerText != "2.0"))
                    formatType = "v20";
                else if ((ublVersions.Count > 0) && (ublVersions[0].InnerText != "2.1"))
                    formatType = "v21";
                else
                    formatType = null;
                if (formatType != null)
                {
                    var customerPartys = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingCustomerParty/cac:Party/cac:PartyName/cbc:Name", xmlNamespaceManager);
                    if (customerPartys.Count == 0)
                        customerPartys = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingCustomerParty/cac:Party/cac:Partyname/cbc:Name", xmlNamespaceManager);
                    if (customerPartys.Count == 0)
                        customerPartys = xmlDoc2.ChildNodes[n_base_node].SelectNodes("cac:AccountingCustomerParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName", xmlNamespaceManager);
                    if (customerPartys.Count > 0)
                        retValue.CustomerName = customerPartys[0].InnerText;
                }
            }
            return retValue;
        }
    }
}
