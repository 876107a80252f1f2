using System;
using System.Threading;
using PWUtil5;
using PWID.Interfaces;

namespace PWDO_FDT.Classes
{
    #region Declarations

    internal class AsyncResultFactory
    {
        #region Internal variables

        static private IPACTwareGUIThreadInvoker m_GuiThreadInvoker = null;
        static private bool m_UseUiThread = false;

        #endregion

        #region Static Methods

        /// <summary>
        /// Reads the UseUIThread setting. Only the exact value "YES" enables it, and a registry
        /// error leaves it off. When it is on, the kernel's GUI thread invoker is kept for later
        /// actions.
        /// </summary>
        static public void Initialize(IPACTwareKernel kernel)
        {            
            try
            {
                // Read registry
                m_UseUiThread = 
                    clsRegistry.GetRegValue(kernel.UserInterface.SystemInformation.KeyMain, "PWDO", "{D9E8F758-745C-4729-B2A4-27BB838FA48D}", "UseUIThread", "NO").ToString() == "YES";
            }
            catch (Exception exc)
            {
                PWDebug.ShowData(1, "AsyncResultFactory.Initialize failed: " + exc.Message);
            }
            
            if (m_UseUiThread)
            {
                m_GuiThreadInvoker = kernel.UserInterface.GUIThreadInvoker;
            }
        }

        static public void Terminate()
        {
            m_GuiThreadInvoker = null;
        }

        /// <summary>
        /// Method called to start our async work
        /// </summary>
        /// <param name="threadcallback">Call back called on thread to do the action</param>
        /// <param name="par">Action parameters</param>
        /// <param name="guithreadinvoker">Used to execute methods within the GUI thread</param>
        /// <returns>Async result</returns>
        static public IAsyncResult StartAction(ActionParameter par, WaitCallback threadcallback, IPACTwareGUIThreadInvoker guithreadinvoker)
        {            
            // A caller's own invoker always wins; the stored one only fills a null one, and only
            // when UseUIThread is on.
            if (m_UseUiThread && guithreadinvoker == null)
            {
                guithreadinvoker = m_GuiThreadInvoker;
            }
            return PWUtil5.AsyncResultFactory.StartAction(par, threadcallback, guithreadinvoker);
        }

        /// <summary>
        /// Method called to start our async work
        /// </summary>
        /// <param name="threadcallback">Call back called on thread to do the action</param>
        /// <param name="par">Action parameters</param>        
        /// <returns>Async result</returns>
        static public IAsyncResult StartAction(ActionParameter par, WaitCallback threadcallback)
        {
            // Passes null unless UseUIThread was on during Initialize, or after Terminate.
            return PWUtil5.AsyncResultFactory.StartAction(par, threadcallback, m_GuiThreadInvoker);
        }

		static public void EndAction(IAsyncResult result)
		{						
			PWUtil5.AsyncResultFactory.EndAction(result);
		}

		static public T EndAction<T>(IAsyncResult result) where T : class
		{
			return PWUtil5.AsyncResultFactory.EndAction<T>(result);
		}

		static public bool EndActionBool(IAsyncResult result)
		{
			return PWUtil5.AsyncResultFactory.EndActionBool(result);
		}

        static public string EndActionString(IAsyncResult result)
        {
            return PWUtil5.AsyncResultFactory.EndActionString(result);
        }
        #endregion
    }

    #endregion

}
