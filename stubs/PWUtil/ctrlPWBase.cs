// Stand-in for the maker's utility library (PWUtil5): WinForms base of the plug-in's windows.
using System;
using System.Drawing;
using System.Windows.Forms;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Interfaces;

namespace PWUtil5
{
    // The frame initialises the control with its window, source object and language and unloads it;
    // each step calls the matching virtual of the derived control.
    public class ctrlPWBase : UserControl, IPACTwareControl
    {
        public ctrlPWBase() : this(null, PACTwareEnumUserinterfaceType.Unknown, "") { }

        public ctrlPWBase(IPACTwareDescriptor source, PACTwareEnumUserinterfaceType uityp, string uitypinfo)
        {
            Source = source;
            UiTyp = uityp;
            UiTypInfo = uitypinfo ?? "";
            Language = System.Globalization.CultureInfo.CurrentUICulture.LCID;
        }

        public IPACTwareDescriptor Source { get; private set; }
        public IPACTwareWindow Wnd { get; private set; }
        public PACTwareEnumUserinterfaceType UiTyp { get; }
        public string UiTypInfo { get; }
        public int Language { get; private set; }
        public bool Initialized { get; private set; }

        public event EventHandler<PACTwareEventCancelBaseArgs> RequestUnloadEvent;

        public IAsyncResult BeginInitialize(string invokeid, IPACTwareWindow window, IPACTwareDescriptor source, int language, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<bool>(callback, state);
            try
            {
                Wnd = window;
                if (source != null) Source = source;
                if (language != 0) Language = language;
                Initialized = OnInitialized();
                result.SetAsCompleted(Initialized, true);
            }
            catch (Exception ex)
            {
                result.SetAsCompleted(ex, true);
            }
            return result;
        }

        public bool EndInitialize(IAsyncResult asyncResult) => AsyncResultFactory.EndActionBool(asyncResult);

        // The result stays open until ActionUnload completes it (a derived control may wait for its content).
        public IAsyncResult BeginUnload(string invokeid, AsyncCallback callback, object state)
        {
            var par = new ActionParameter(new AsyncResult<bool>(callback, state), invokeid);
            ActionUnload(par);
            return par.AsyncResult;
        }

        public bool EndUnload(IAsyncResult asyncResult) => AsyncResultFactory.EndActionBool(asyncResult);

        protected virtual void ActionUnload(object state)
        {
            var result = (AsyncResult<bool>)((ActionParameter)state).AsyncResult;
            try
            {
                result.SetAsCompleted(OnUnload(), false);
            }
            catch (Exception ex)
            {
                result.SetAsCompleted(ex, false);
            }
        }

        protected virtual bool OnInitialized() => Source != null || Wnd != null;

        protected virtual bool OnUnload()
        {
            Initialized = false;
            return true;
        }

        protected virtual void OnLanguage() { }

        protected void OnRequestUnloadEvent(PACTwareEventCancelBaseArgs e) => RequestUnloadEvent?.Invoke(this, e);

        protected void SetStandardSize(Size size)
        {
            if (size.Width > 0 && size.Height > 0) Size = size;
        }

        public virtual Bitmap GetControlBitmap()
        {
            if (Width <= 0 || Height <= 0) return null;
            var bmp = new Bitmap(Width, Height);
            DrawToBitmap(bmp, new Rectangle(Point.Empty, Size));
            return bmp;
        }
    }
}
