using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace FaiaFull
{
    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Taxation/2.00")]
    public enum AddressStructureAddressType
    {
        StreetAddress, 
        PostalAddress, 
        BillingAddress, 
        ShipToAddress, 
        ShipFromAddress
    }
    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    [XmlType(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Taxation/2.00")]
    public enum AuditFileSourceDocumentsPaymentsPaymentLineDebitCreditIndicator
    {
        D, 
        C
    }
    [XmlType(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Taxation/2.00"), Serializable, GeneratedCode("xsd", "2.0.50727.3038")]
    public enum InvoiceStructureLineDebitCreditIndicator
    {
        D, 
        C
    }
    [XmlType("Item1ChoiceType", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), Serializable, GeneratedCode("xsd", "2.0.50727.3038")]
    public enum Item1ChoiceType
    {
        ClosingCreditBalance, 
        ClosingDebitBalance
    }
    [Serializable, XmlType("Item1ChoiceType1", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), GeneratedCode("xsd", "2.0.50727.3038")]
    public enum Item1ChoiceType1
    {
        ClosingCreditBalance, 
        ClosingDebitBalance
    }
    [XmlType("Item1ChoiceType2", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), Serializable, GeneratedCode("xsd", "2.0.50727.3038")]
    public enum Item1ChoiceType2
    {
        ClosingCreditBalance, 
        ClosingDebitBalance
    }
    [Serializable, XmlType("ItemChoiceType", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), GeneratedCode("xsd", "2.0.50727.3038")]
    public enum ItemChoiceType
    {
        OpeningCreditBalance, 
        OpeningDebitBalance
    }
    [Serializable, XmlType("ItemChoiceType1", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), GeneratedCode("xsd", "2.0.50727.3038")]
    public enum ItemChoiceType1
    {
        OpeningCreditBalance, 
        OpeningDebitBalance
    }
    [XmlType("ItemChoiceType2", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), Serializable, GeneratedCode("xsd", "2.0.50727.3038")]
    public enum ItemChoiceType2
    {
        OpeningCreditBalance, 
        OpeningDebitBalance
    }
    [Serializable, GeneratedCode("xsd", "2.0.50727.3038"), XmlType("ItemChoiceType3", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false)]
    public enum ItemChoiceType3
    {
        AssetLifeMonth, 
        AssetLifeYear
    }
    [Serializable, XmlType("ItemChoiceType4", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), GeneratedCode("xsd", "2.0.50727.3038")]
    public enum ItemChoiceType4
    {
        CreditAmount, 
        DebitAmount
    }
    [GeneratedCode("xsd", "2.0.50727.3038"), Serializable, XmlType("ItemChoiceType5", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false)]
    public enum ItemChoiceType5
    {
        CustomerID, 
        Name
    }
    [GeneratedCode("xsd", "2.0.50727.3038"), XmlType("ItemChoiceType6", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), Serializable]
    public enum ItemChoiceType6
    {
        Name, 
        SupplierID
    }
    [Serializable, GeneratedCode("xsd", "2.0.50727.3038"), XmlType("ItemsChoiceType", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false)]
    public enum ItemsChoiceType
    {
        BankAccountName, 
        BankAccountNumber, 
        IBANNumber, 
        SortCode
    }
    [XmlType("ItemsChoiceType1", Namespace="urn:OECD:StandardAuditFile-Taxation/2.00", IncludeInSchema=false), GeneratedCode("xsd", "2.0.50727.3038"), Serializable]
    public enum ItemsChoiceType1
    {
        PeriodEnd, 
        PeriodEndYear, 
        PeriodStart, 
        PeriodStartYear, 
        SelectionEndDate, 
        SelectionStartDate
    }
}
