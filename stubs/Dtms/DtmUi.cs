// Stand-in for the user interfaces of FDT 1.2 DTMs: a small WinForms control per DTM function (parameters, identification, diagnosis)
// and the window callback that lets the frame close it (refused while edits are not applied, unless forced).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OEMFDTContainer.Runtime.Callbacks;
using OEMFDTContainer.Runtime.Exceptions;

namespace DtmStandIn
{
    public class DtmUiSession : IEnvironmentWindowCallback
    {
        private readonly StandInDtm m_Dtm;
        private readonly int m_FunctionId;
        private readonly IEnvironment m_Environment;

        public DtmUiSession(StandInDtm dtm, int functionId, IEnvironment environment)
        {
            m_Dtm = dtm;
            m_FunctionId = functionId;
            m_Environment = environment;
        }

        public IEnvironmentWindow Window { get; set; }
        public DtmUserControl Control { get; set; }

        public void CloseRequest(bool force)
        {
            if (!force && Control != null && Control.HasUnappliedEdits)
            {
                // The frame asks the user; a yes there closes the window on its side.
                if (m_Environment.NotifyUiFunctionFailedToClose(m_Dtm.SystemTag, m_FunctionId.ToString(), false))
                    m_Dtm.SessionClosed(m_FunctionId);
                return;
            }
            m_Dtm.SessionClosed(m_FunctionId);
            if (Window != null)
                Window.CloseWindow();
        }
    }

    public class DtmUserControl : UserControl
    {
        private readonly StandInDtm m_Dtm;
        private readonly TableLayoutPanel m_Table = new TableLayoutPanel();
        private readonly Dictionary<string, TextBox> m_Boxes = new Dictionary<string, TextBox>();
        private readonly Label m_Message = new Label();
        private bool m_Loading;

        public DtmUserControl(StandInDtm dtm, int functionId)
        {
            m_Dtm = dtm;
            m_Table.ColumnCount = 2;
            m_Table.Dock = DockStyle.Fill;
            m_Table.AutoScroll = true;
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140));
            m_Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            m_Message.AutoSize = true;
            m_Message.Padding = new Padding(0, 8, 0, 0);
            Controls.Add(m_Table);
            Controls.Add(buttons);
            m_Loading = true;
            if (functionId == StandInDtm.FunctionParameter)
            {
                AddRow("Tag", m_Dtm.Tag, true);
                AddRow("Address", m_Dtm.Address, true);
                foreach (DtmParameter p in m_Dtm.ParameterList)
                    AddRow(p.Name, p.Value, true, p.Unit);
                AddButton(buttons, "Apply", (s, e) => Apply());
            }
            else if (functionId == StandInDtm.FunctionIdentification)
            {
                AddRow("Device", m_Dtm.Entry.Name, false);
                AddRow("Vendor", m_Dtm.Entry.Vendor.Name, false);
                AddRow("Device type", m_Dtm.Entry.DeviceType, false);
                AddRow("Tag", m_Dtm.Tag, false);
                AddRow("Address", m_Dtm.Address, false);
                AddRow("FDT version", m_Dtm.Entry.FdtVersion.ToString(), false);
                AddRow("Connection", m_Dtm.IsOnline ? "online" : "offline", false);
            }
            else
            {
                AddRow("Device status", "", false);
                AddButton(buttons, "Refresh", (s, e) => ReadStatus());
                ReadStatus();
            }
            buttons.Controls.Add(m_Message);
            m_Loading = false;
            Size = new Size(380, Math.Max(120, m_Boxes.Count * 28 + 50));
            MinimumSize = new Size(260, 100);
        }

        public bool HasUnappliedEdits { get; private set; }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(380, Math.Max(120, m_Boxes.Count * 28 + 50));
        }

        private void AddRow(string name, string value, bool editable, string unit = null)
        {
            Label label = new Label { Text = string.IsNullOrEmpty(unit) ? name : name + " [" + unit + "]", AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
            TextBox box = new TextBox { Name = "txt" + name, Text = value ?? "", ReadOnly = !editable, Dock = DockStyle.Fill };
            box.TextChanged += (s, e) => { if (!m_Loading) HasUnappliedEdits = true; };
            m_Table.Controls.Add(label, 0, m_Boxes.Count);
            m_Table.Controls.Add(box, 1, m_Boxes.Count);
            m_Boxes[name] = box;
        }

        private static void AddButton(FlowLayoutPanel panel, string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            panel.Controls.Add(button);
        }

        // Takes the edited values into the DTM's data set; a rejected value keeps the edits pending.
        public bool Apply()
        {
            List<string> rejected = new List<string>();
            foreach (KeyValuePair<string, TextBox> row in m_Boxes)
            {
                if (row.Key == "Tag")
                    m_Dtm.Tag = row.Value.Text.Trim();
                else if (row.Key == "Address")
                    m_Dtm.Address = row.Value.Text.Trim();
                else if (!m_Dtm.SetValue(row.Key, row.Value.Text))
                    rejected.Add(row.Key);
            }
            m_Dtm.NotifyParametersChanged();
            HasUnappliedEdits = rejected.Count > 0;
            m_Message.Text = rejected.Count > 0 ? "Invalid: " + string.Join(", ", rejected.ToArray()) : "Applied";
            return rejected.Count == 0;
        }

        private void ReadStatus()
        {
            DeviceDtm device = m_Dtm as DeviceDtm;
            string text;
            if (device == null || !device.IsOnline)
                text = "not connected";
            else
            {
                try { text = device.ReadDeviceStatus(); }
                catch (DTMException ex) { text = ex.Message; }
            }
            m_Boxes["Device status"].Text = text;
        }
    }
}
