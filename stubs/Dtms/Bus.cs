// Stand-in for the field: the simulated HART bus the stand-in DTMs talk to, read from <Path>\Dtms\Bus.xml.
//
// Public API (also for the diagnosis scan stand-in):
//   SimulatedBus.Open(systemPath)          the bus of a frame installation (one object per path and process; Bus.xml is read once)
//   bus.Devices / bus.Find(channel, address) / bus.OnChannel(channel)
//   bus.Save()                             writes the devices back to Bus.xml (done after every download)
//   SimulatedDevice: Channel, Address, DeviceType, Tag, Status, Manufacturer, SerialNumber, Parameters (name -> value)
//   Status is one of "OK", "MaintenanceRequired", "OffSpecification", "CheckFunction", "Failure"; set it to simulate a change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DtmStandIn
{
    public class SimulatedDevice
    {
        public SimulatedDevice()
        {
            Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public string Channel { get; set; }
        public string Address { get; set; }
        public string DeviceType { get; set; }
        public string Tag { get; set; }
        public string Status { get; set; }
        public string Manufacturer { get; set; }
        public string SerialNumber { get; set; }
        public Dictionary<string, string> Parameters { get; private set; }
    }

    public class SimulatedBus
    {
        private static readonly Dictionary<string, SimulatedBus> s_Buses = new Dictionary<string, SimulatedBus>(StringComparer.OrdinalIgnoreCase);
        private readonly List<SimulatedDevice> m_Devices = new List<SimulatedDevice>();

        private SimulatedBus(string file)
        {
            FileName = file;
            if (!File.Exists(file))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("Device"))
            {
                SimulatedDevice d = new SimulatedDevice
                {
                    Channel = e.GetAttribute("channel"),
                    Address = e.GetAttribute("address"),
                    DeviceType = e.GetAttribute("type"),
                    Tag = e.GetAttribute("tag"),
                    Status = e.HasAttribute("status") ? e.GetAttribute("status") : "OK",
                    Manufacturer = e.GetAttribute("manufacturer"),
                    SerialNumber = e.GetAttribute("serial"),
                };
                foreach (XmlElement p in e.SelectNodes("Parameter"))
                    d.Parameters[p.GetAttribute("name")] = p.GetAttribute("value");
                m_Devices.Add(d);
            }
        }

        public string FileName { get; private set; }

        public static SimulatedBus Open(string systemPath)
        {
            string file = Path.Combine(Path.Combine(systemPath ?? "", "Dtms"), "Bus.xml");
            lock (s_Buses)
            {
                SimulatedBus bus;
                if (!s_Buses.TryGetValue(file, out bus))
                    s_Buses[file] = bus = new SimulatedBus(file);
                return bus;
            }
        }

        // Forgets the loaded buses, so the next Open reads Bus.xml again (used by Setup.Install).
        public static void Reset()
        {
            lock (s_Buses) { s_Buses.Clear(); }
        }

        public SimulatedDevice[] Devices
        {
            get { lock (m_Devices) { return m_Devices.ToArray(); } }
        }

        public SimulatedDevice[] OnChannel(string channel)
        {
            return Array.FindAll(Devices, d => string.Equals(d.Channel, channel, StringComparison.OrdinalIgnoreCase));
        }

        public SimulatedDevice Find(string channel, string address)
        {
            return Array.Find(OnChannel(channel), d => d.Address == (address ?? "").Trim());
        }

        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Bus"));
            foreach (SimulatedDevice d in Devices)
            {
                XmlElement e = (XmlElement)root.AppendChild(doc.CreateElement("Device"));
                e.SetAttribute("channel", d.Channel);
                e.SetAttribute("address", d.Address);
                e.SetAttribute("type", d.DeviceType);
                e.SetAttribute("tag", d.Tag);
                e.SetAttribute("status", d.Status);
                e.SetAttribute("manufacturer", d.Manufacturer);
                e.SetAttribute("serial", d.SerialNumber);
                lock (d.Parameters)
                {
                    foreach (KeyValuePair<string, string> p in d.Parameters)
                    {
                        XmlElement pe = (XmlElement)e.AppendChild(doc.CreateElement("Parameter"));
                        pe.SetAttribute("name", p.Key);
                        pe.SetAttribute("value", p.Value);
                    }
                }
            }
            lock (m_Devices) { doc.Save(FileName); }
        }
    }
}
