// Stand-in for the maker's utility library (PWUtil5): WinForms helpers (language helper, combo box data, list view, button bar).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PWUtil5.WinControls
{
    // A combo box entry carrying an integer beside its text.
    internal sealed class clsComboItem
    {
        public clsComboItem(string text, int data)
        {
            Text = text;
            Data = data;
        }

        public string Text { get; }
        public int Data { get; }

        public override string ToString() => Text;
    }
}

namespace PWUtil5.WindowsLibrary.Controls
{
    internal static class clsControlWalker
    {
        // The controls below parent, not descending into nested user controls (they translate themselves).
        public static IEnumerable<Control> Children(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                if (!(child is UserControl))
                    foreach (Control inner in Children(child)) yield return inner;
            }
        }
    }
}

namespace PWUtil5.ButtonLibrary
{
    public class CommandButton : Button
    {
        public CommandButton()
        {
            UseVisualStyleBackColor = true;
        }
    }

    // Panel of buttons placed by the caller within the default width; when the bar is wider, that
    // group moves to the right edge (UseMaxLeftOffset keeps it left). Fixed controls and controls
    // placed beyond the default width stay where they are.
    public class ButtonBar : Panel
    {
        private readonly Dictionary<Control, int> m_Left = new Dictionary<Control, int>();
        private readonly HashSet<Control> m_Fixed = new HashSet<Control>();
        private int m_DefaultWidth;

        public bool UseMaxLeftOffset { get; set; }

        public void SetDefaultWidth(int width)
        {
            m_DefaultWidth = width;
            PerformLayout();
        }

        public void SetFixedControl(Control control, bool isfixed)
        {
            if (isfixed) m_Fixed.Add(control);
            else m_Fixed.Remove(control);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            m_Left[e.Control] = e.Control.Left;
            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            m_Left.Remove(e.Control);
            m_Fixed.Remove(e.Control);
            base.OnControlRemoved(e);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int offset = UseMaxLeftOffset || m_DefaultWidth <= 0 ? 0 : Math.Max(0, ClientSize.Width - m_DefaultWidth);
            foreach (var kv in m_Left)
                if (!m_Fixed.Contains(kv.Key) && kv.Value + kv.Key.Width <= m_DefaultWidth) kv.Key.Left = kv.Value + offset;
        }
    }
}

namespace PWUtil5
{
    using PWUtil5.WinControls;
    using PWUtil5.WindowsLibrary.Controls;

    public class ctrlListView : ListView
    {
        public ctrlListView()
        {
            DoubleBuffered = true;
        }
    }

    public static class clsComboBox
    {
        public static int AddComboItem(ComboBox combo, string text, int data) => combo.Items.Add(new clsComboItem(text, data));

        // The data of the selected entry, -1 when none is selected.
        public static int GetComboItemData(ComboBox combo) => (combo.SelectedItem as clsComboItem)?.Data ?? -1;

        // Selects the entry carrying data, else the entry at defaultindex; select=false only looks it up.
        public static int SetComboItemData(ComboBox combo, int data, int defaultindex, bool select)
        {
            int index = -1;
            for (int i = 0; i < combo.Items.Count && index < 0; i++)
                if ((combo.Items[i] as clsComboItem)?.Data == data) index = i;
            if (index < 0 && defaultindex < combo.Items.Count) index = defaultindex;
            if (select) combo.SelectedIndex = index;
            return index;
        }
    }

    // Translates the texts of a control's children: section = the control's type name,
    // key = child name. Children tagged "NOLANG", input fields and unnamed children keep their text.
    public class clsControlLanguageHelper : IDisposable
    {
        private clsLanguage m_Language;
        private Control m_Control;
        private ToolTip m_ToolTip;
        private readonly Dictionary<object, string> m_Defaults = new Dictionary<object, string>();

        public clsControlLanguageHelper(clsLanguage language, Control control, ToolTip tooltip = null)
        {
            m_Language = language;
            m_Control = control;
            m_ToolTip = tooltip;
        }

        private string Section => m_Control.GetType().Name;

        public string GetString(string key, string defaulttext) => m_Language.GetString(Section, key, defaulttext);

        private string Default(object item, string text)
        {
            if (!m_Defaults.TryGetValue(item, out string value)) m_Defaults[item] = value = text;
            return value;
        }

        public void Update()
        {
            if (m_Language == null || m_Control == null) return;
            foreach (Control child in clsControlWalker.Children(m_Control))
            {
                if (string.IsNullOrEmpty(child.Name) || child.Tag as string == "NOLANG" || child is TextBoxBase || child is ListControl || child is UpDownBase)
                    continue;
                if (!string.IsNullOrEmpty(Default(child, child.Text))) child.Text = GetString(child.Name, Default(child, child.Text));
                if (child is ListView list)
                    foreach (ColumnHeader column in list.Columns)
                        if (!string.IsNullOrEmpty(column.Name)) column.Text = GetString(column.Name, Default(column, column.Text));
                string tip = m_ToolTip?.GetToolTip(child);
                if (!string.IsNullOrEmpty(tip)) m_ToolTip.SetToolTip(child, GetString(child.Name + ".ToolTip", Default(child.Name + ".ToolTip", tip)));
            }
        }

        public void Dispose()
        {
            m_Language = null;
            m_Control = null;
            m_ToolTip = null;
            m_Defaults.Clear();
        }
    }
}
