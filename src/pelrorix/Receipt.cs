/*
 * Keeps a deep copy of an XML receipt element, so later changes to the source node don't reach it,
 * and reads its attributes by name, including the application key.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace pelrorix
{
    public class Receipt
    {
        public XmlElement m_receipt;
        public Receipt(System.Xml.XmlNode node)
        {
            m_receipt = (XmlElement)node.CloneNode(true);
        }
        public String ApplicationKey
        {
            get
            {
                return m_receipt.Attributes["application-key"].Value;
            }
        }
        public String getValue(string fieldName)
        {
            return m_receipt.Attributes[fieldName].Value;
        }       
    }
}
