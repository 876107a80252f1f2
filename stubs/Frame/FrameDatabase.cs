// Stand-in for the frame application (host program): the project database, a tree of named items saved as XML.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using PWID.EventArgs;
using PWID.Interfaces;
using PWUtil5;

namespace FrameStandIn
{
    // One named item; IsObject marks the items the frame made for its objects (device object, nodes).
    public sealed class FrameDataItem : IPACTwarePersistentDataItem
    {
        private readonly List<FrameDataItem> m_Items = new List<FrameDataItem>();

        public FrameDataItem(string name, object value, bool isobject = false)
        {
            Name = name ?? "";
            Value = value;
            IsObject = isobject;
        }

        public string Name { get; }
        public object Value { get; set; }
        public bool IsObject { get; }
        public FrameDataItem Parent { get; private set; }

        public ReadOnlyCollection<IPACTwarePersistentDataItem> Items
        {
            get { lock (m_Items) return m_Items.Cast<IPACTwarePersistentDataItem>().ToList().AsReadOnly(); }
        }

        public IPACTwarePersistentDataItem GetItem(string name)
        {
            lock (m_Items) return m_Items.FirstOrDefault(i => i.Name == name);
        }

        public IPACTwarePersistentDataItem AddItem(string name, object value) => Add(new FrameDataItem(name, value));

        internal FrameDataItem Add(FrameDataItem item)
        {
            lock (m_Items) m_Items.Add(item);
            item.Parent = this;
            return item;
        }

        internal void Remove(FrameDataItem item)
        {
            lock (m_Items) m_Items.Remove(item);
            item.Parent = null;
        }

        public IPACTwarePersistentDataItem Clone() => CloneItem();

        private FrameDataItem CloneItem()
        {
            var copy = new FrameDataItem(Name, Value, IsObject);
            foreach (FrameDataItem child in Items) copy.Add(child.CloneItem());
            return copy;
        }

        // Depth-first search for the object item of an id.
        internal FrameDataItem FindObject(string id)
        {
            foreach (FrameDataItem child in Items)
            {
                if (child.IsObject && child.Name == id) return child;
                FrameDataItem found = child.FindObject(id);
                if (found != null) return found;
            }
            return null;
        }

        internal void Write(XmlWriter writer)
        {
            writer.WriteStartElement("Item");
            writer.WriteAttributeString("name", Name);
            if (IsObject) writer.WriteAttributeString("object", "1");
            if (Value != null) writer.WriteAttributeString("value", Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture));
            foreach (FrameDataItem child in Items) child.Write(writer);
            writer.WriteEndElement();
        }

        internal static FrameDataItem Read(XmlElement element)
        {
            XmlAttribute value = element.Attributes["value"];
            var item = new FrameDataItem(element.GetAttribute("name"), value?.Value, element.GetAttribute("object") == "1");
            foreach (XmlElement child in element.SelectNodes("Item")) item.Add(Read(child));
            return item;
        }
    }

    public sealed class FrameDatabase : IPACTwareDatabase
    {
        private readonly FrameKernel m_Kernel;

        internal FrameDatabase(FrameKernel kernel)
        {
            m_Kernel = kernel;
        }

        public FrameDataItem Root { get; private set; } = new FrameDataItem("Project", null);

        public event EventHandler<PACTwareEventBaseArgs> BeforeSaveEvent;
        public event EventHandler<PACTwareEventActionProjectArgs> AfterSaveEvent;

        // The device object's own item sits under the root, named after the plug-in.
        internal FrameDataItem GetDeviceItem(string name)
        {
            return (FrameDataItem)Root.GetItem(name) ?? Root.Add(new FrameDataItem(name, null, true));
        }

        internal FrameDataItem Find(IPACTwareDescriptor obj)
        {
            if (obj == null) return null;
            if (m_Kernel.DeviceObject != null && obj.Id == m_Kernel.DeviceObject.Id) return GetDeviceItem(m_Kernel.DeviceItemName);
            return Root.FindObject(obj.Id);
        }

        public IAsyncResult BeginAddPersistentObject(IPACTwareDescriptor obj, IPACTwareDescriptor parent, AsyncCallback callback, object state)
        {
            FrameDataItem owner = Find(parent) ?? Root;
            FrameDataItem item = Find(obj) ?? owner.Add(new FrameDataItem(obj.Id, null, true));
            return m_Kernel.Done<IPACTwarePersistentDataItem>(item, callback, state);
        }

        public IPACTwarePersistentDataItem EndAddPersistentObject(IAsyncResult asyncResult) => m_Kernel.End<IPACTwarePersistentDataItem>(asyncResult);

        public IAsyncResult BeginRemovePersistentObject(IPACTwareDescriptor obj, AsyncCallback callback, object state)
        {
            FrameDataItem item = Find(obj);
            item?.Parent?.Remove(item);
            return m_Kernel.Done(item != null, callback, state);
        }

        public bool EndRemovePersistentObject(IAsyncResult asyncResult) => m_Kernel.End<bool>(asyncResult);

        internal void Save(string file)
        {
            BeforeSaveEvent?.Invoke(this, new PACTwareEventBaseArgs());
            Exception error = null;
            try
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (XmlWriter writer = XmlWriter.Create(file, settings))
                {
                    writer.WriteStartDocument();
                    Root.Write(writer);
                    writer.WriteEndDocument();
                }
            }
            catch (Exception ex) { error = ex; }
            AfterSaveEvent?.Invoke(this, new PACTwareEventActionProjectArgs(clsGuid.GetGuid(), error == null, error));
            if (error != null) throw error;
        }

        internal void Load(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            Root = FrameDataItem.Read(doc.DocumentElement);
        }
    }
}
