/*
 * Base for an action that runs while a cancellable progress window is shown. StartAction asks the
 * UI kernel to open the window under a fresh invoke id. Once the window has loaded, the load
 * handler keeps the window, subscribes to its unload-valid event and calls the subclass's
 * RunAction. Closing the window is cancelled whenever StopActionRequest returns false. Dispose
 * detaches that handler before unloading the window.
 */
using System;
using PWUtil5;
using PWID.Interfaces;

namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Basisklasse zur Anzeige eines Windows mit einer Aktion, die auch abgebrochen werden kann.
    /// </summary>
    internal abstract class clsProgressAction : clsPWBase
    {
        private string m_Title = "";

        private IPACTwareUIKernel m_UIKernel;
        private IPACTwareWindow m_PWWindow;

        private string m_InvokeId = "";

        protected abstract void RunAction();

        public clsProgressAction(IPACTwareUIKernel uikernel, string title)
        {
            m_UIKernel = uikernel;
            m_Title = title;
        }

        protected override bool Dispose(bool disposing)
        {
            if (disposing && m_PWWindow != null) {
                // Detached first, so the unload started on the next line does not call
                // StopActionRequest.
                m_PWWindow.UnloadValidEvent -= Window_UnloadValid;
                m_PWWindow.BeginUnload(clsGuid.GetGuid(false), null, null);
            }
            m_PWWindow = null;
            m_UIKernel = null;
            return base.Dispose(disposing);
        }

        public bool StartAction()
        {
            m_InvokeId = clsGuid.GetGuid(false);
            // True only when the kernel returns a handle for the window request. RunAction runs
            // later, from Window_WindowLoaded.
            return (m_UIKernel.BeginShowProgressWindow(m_InvokeId, this, m_Title, Window_WindowLoaded, null, null) != null);
        }

        /// <summary>
        /// Returns false instead of throwing when the window has not loaded yet or the progress
        /// call fails.
        /// </summary>
        public bool SetProgress(float progress, string text)
        {
            bool retval = false;
            try {
                m_PWWindow.BeginProgress(progress, text, null, null);
                retval = true;
            } catch {}
            return retval;
        }

        protected virtual bool StopActionRequest()
        {
            return true;
        }

        private void Window_WindowLoaded(object sender, PWID.EventArgs.PACTwareEventWindowArgs e)
        {
            m_PWWindow = e.Window;
            m_PWWindow.UnloadValidEvent += Window_UnloadValid;

            RunAction();
        }

        private void Window_UnloadValid(object sender, PWID.EventArgs.PACTwareEventCancelBaseArgs e)
        {
            // The window may close only when the subclass agrees to stop its action.
            e.Cancel = !StopActionRequest();
        }
    }
}
