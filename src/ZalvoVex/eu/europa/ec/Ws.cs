using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace ZalvoVex.eu.europa.ec
{
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void checkVatApproxCompletedEventHandler(object sender, checkVatApproxCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void checkVatCompletedEventHandler(object sender, checkVatCompletedEventArgs e);

    [GeneratedCode("System.Xml", "4.6.1064.2")]
    [Serializable]
    [XmlType(Namespace = "urn:ec.europa.eu:taxud:vies:services:checkVat:types")]
    public enum matchCode
    {
        [XmlEnum("1")] Item1,

        [XmlEnum("2")] Item2,
    }
}
