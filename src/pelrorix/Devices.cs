/*
 * Deep copy of a device list element; each child becomes a Device on request.
 */
using System;
using System.Xml;

namespace pelrorix
{
    public class Devices
    {
        private XmlElement m_deviceList;

        public Devices(XmlNode node)
        {
            // A null node leaves the list null, and Count then reports 0.
            if (node == null)
                return;

            m_deviceList = (XmlElement)node.CloneNode(true);
        }

        public int Count
        {
            get
            {
                if (m_deviceList != null)
                    return m_deviceList.ChildNodes.Count;
                else
                    return 0;
            }
        }

        public Device Item(int index)
        {
            if (m_deviceList == null)
                return null;
            XmlNodeList list = m_deviceList.ChildNodes;
            // Out-of-range indexes return null; each call builds a new Device with its own copy.
            if (index < 0 || index >= list.Count)
                return null;

            XmlNode node = list[index];
            Device dev = new Device(node);
            return dev;
        }
    }
}
