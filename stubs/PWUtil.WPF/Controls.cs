// Stand-in for the maker's WPF utility library (PWUtil.WPF): base controls the plug-in's XAML derives from.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUtil.WPF.Interfaces;
using PWUtil5;
using LanguageTexts = PWUtil.Language.Classes.Language;

namespace PWUtil.WPF.Interfaces
{
    // A WPF element that translates its own texts.
    public interface ILanguageSupport
    {
        void SetLanguage(LanguageTexts language);
    }
}

namespace PWUtil.WPF.Controls
{
    // Translates the registered elements: section = LanguageSectionName, key = element name;
    // the design-time text is the default.
    public class ctrlBaseWpf : UserControl, ILanguageSupport
    {
        private readonly List<FrameworkElement> m_TranslateControls = new List<FrameworkElement>();
        private readonly Dictionary<object, string> m_Defaults = new Dictionary<object, string>();

        public virtual string LanguageSectionName => GetType().Name;

        public void AddTranslateControl(FrameworkElement element)
        {
            if (element != null && !m_TranslateControls.Contains(element)) m_TranslateControls.Add(element);
        }

        private string Translate(LanguageTexts language, object item, string key, string text)
        {
            if (!m_Defaults.TryGetValue(item, out string def)) m_Defaults[item] = def = text;
            return language.GetString(LanguageSectionName, key, def);
        }

        public virtual void SetLanguage(LanguageTexts language)
        {
            if (language == null) return;
            foreach (FrameworkElement element in m_TranslateControls)
            {
                if (element is ILanguageSupport nested) nested.SetLanguage(language);
                else if (element is TextBlock block) block.Text = Translate(language, element, element.Name, block.Text);
                else if (element is ContentControl content && content.Content is string text) content.Content = Translate(language, element, element.Name, text);
                else if (element is DataGrid grid)
                    foreach (DataGridColumn column in grid.Columns)
                        if (column.Header is string header) column.Header = Translate(language, column, element.Name + "." + grid.Columns.IndexOf(column), header);
            }
        }
    }

    // A frame window content: initialised with window, source object and language like the WinForms base.
    public class ctrlPWBaseWPFControl : ctrlBaseWpf, IPACTwareControl
    {
        private int m_Language = System.Globalization.CultureInfo.CurrentUICulture.LCID;

        public ctrlPWBaseWPFControl()
        {
            Loaded += (s, e) => OnLoaded();
        }

        public IPACTwareDescriptor SourceObject { get; private set; }
        public IPACTwareWindow Wnd { get; private set; }

        int IPACTwareControl.Language => m_Language;

        public IAsyncResult BeginInitialize(string invokeid, IPACTwareWindow window, IPACTwareDescriptor source, int language, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<bool>(callback, state);
            try
            {
                Wnd = window;
                SourceObject = source;
                if (language != 0) m_Language = language;
                result.SetAsCompleted(OnControlInitialise(), true);
            }
            catch (Exception ex)
            {
                result.SetAsCompleted(ex, true);
            }
            return result;
        }

        public bool EndInitialize(IAsyncResult asyncResult) => AsyncResultFactory.EndActionBool(asyncResult);

        public IAsyncResult BeginUnload(string invokeid, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<bool>(callback, state);
            try
            {
                result.SetAsCompleted(OnControlUnload(), true);
            }
            catch (Exception ex)
            {
                result.SetAsCompleted(ex, true);
            }
            return result;
        }

        public bool EndUnload(IAsyncResult asyncResult) => AsyncResultFactory.EndActionBool(asyncResult);

        protected virtual bool OnControlInitialise() => SourceObject != null || Wnd != null;

        protected virtual bool OnControlUnload() => true;

        protected virtual void OnLanguage() { }

        protected virtual void OnLoaded() { }

        protected void SetStandardSize(System.Drawing.Size size)
        {
            if (size.Width > 0 && size.Height > 0)
            {
                Width = size.Width;
                Height = size.Height;
            }
        }
    }
}

namespace PWUtil.WPF.Classes.GridControl
{
    // Data grid that sorts on header click and stretches its last column.
    public class EnhancedDataGrid : DataGrid
    {
        public EnhancedDataGrid()
        {
            CanUserSortColumns = true;
            ColumnWidth = DataGridLength.Auto;
            SelectionMode = DataGridSelectionMode.Single;
        }
    }
}
