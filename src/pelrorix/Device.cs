/*
 * Holds a deep copy of one device element and reads its attributes by name, each property being a
 * lookup of one fixed attribute name.
 */
using System.Xml;

namespace pelrorix
{
    public class Device
    {
        XmlElement m_device;

        public Device(XmlNode node)
        {
            // The node must be an element, or the cast throws; the deep copy keeps this object
            // independent of later changes to the source document.
            m_device = (XmlElement)node.CloneNode(true);
        }

        public string getValue(string fieldName)
        {
            // The attribute must be present: a missing name yields a null attribute, and reading
            // Value then throws, as in every property below.
            return m_device.Attributes[fieldName].Value;
        }

        public string DeviceID
        {
            get
            {
                XmlAttribute attrib = m_device.Attributes["device-id"];
                return attrib.Value;
            }
        }
        public string Port
        {
            get
            {
                XmlAttribute attrib = m_device.Attributes["port"];
                return attrib.Value;
            }
        }

        public string ClassName
        {
            get
            {
                XmlAttribute attrib = m_device.Attributes["class"];
                return attrib.Value;
            }
        }
        public string ProductName
        {
            get
            {
                XmlAttribute attrib = m_device.Attributes["product-name"];
                return attrib.Value;
            }
        }
        public string SoftwareVersion
        {
            get
            {
                XmlAttribute attrib = m_device.Attributes["software-version"];
                return attrib.Value;
            }
        }
    }
}
