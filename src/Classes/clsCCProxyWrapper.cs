/*
 * Opens the DTM of one project node only when first needed, and shares the resulting proxy among
 * callers through a reference count kept under one lock. GetProxy hands out the cached proxy or
 * opens it on first use, and it counts each successful hand-out. Dispose releases one reference
 * and disposes the proxy when the count falls to zero, while DestroyProxy and DestroyClass release
 * it at once whatever the count is. A failed open is remembered, so later calls return null with
 * the same exception instead of trying again.
 */
using System;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Runtime.Exceptions;
using PWID.Exceptions;
using PWUtil5;

namespace PWDO_FDT.Classes
{

    #region Declarations

    internal class clsCCProxyWrapper : IDisposable
    {

        #region Internal objects and variables

        /// <summary>
        /// Number of successful GetProxy hand-outs not yet released; IntDestroyProxy keeps it from
        /// going below zero.
        /// </summary>
        private int m_ReferenceCount = 0;

        private IDTMProxy m_Proxy;
        private clsProjectNode m_ProjectNode;
        /// <summary>
        /// First open failure. Nothing in this class clears it, so once it is set, every later
        /// GetProxy without a cached proxy returns null and ErrorOccured stays true.
        /// </summary>
        private Exception m_Exception;

        private object m_LockObject = new object();

        #endregion

        #region Constructor/Destructor

        public clsCCProxyWrapper(clsProjectNode node)
        {
            m_ProjectNode = node;
        }

        #endregion

        #region Properties

        public int ReferenceCount
        {
            get
            {
                return m_ReferenceCount;
            }
        }

        // ticket #42148
        public bool ErrorOccured
        {
            get
            {
                return m_Exception != null;
            }
        }

        #endregion

        #region Methods

        public IDTMProxy GetProxy()
        {
            Exception exception;

            return GetProxy(true, out exception);
        }

        /// <summary>
        /// Returns null when the node is gone, when the open fails now or failed before, or when
        /// OpenDTM returns null; in that last case no failure is stored, so the next call tries
        /// again. The message is shown and the caption refreshed outside the lock, and only for a
        /// failure raised in this call, so a cached failure is reported once.
        /// </summary>
        public IDTMProxy GetProxy(bool verbose, out Exception exception)
        {
            IDTMProxy proxy = null;
            exception = null;

            if (m_ProjectNode != null)
            {
                string msg = "";

                lock (m_LockObject)
                {
                    if (m_Proxy != null)
                    {
                        proxy = m_Proxy;
                        m_ReferenceCount++;
                    }
                    else
                    {
                        if (m_Exception == null && m_ProjectNode != null)
                        {
                            try
                            {
                                m_Proxy = m_ProjectNode.DTMListItem.OpenDTM();
                                if (m_Proxy != null)
                                {
                                    proxy = m_Proxy;
                                    m_ReferenceCount++;
                                }
                            }
                        // ticket #42145
                            catch (DTMNotInstalledException)
                            {
                                 
                                msg = modMessage.GetMessage(m_ProjectNode.PWDO.PWMainLanguage, enumMessage.DtmNotInstalled, ((PWID.Interfaces.IPACTwareProjectNode)m_ProjectNode).CatalogueObject.Name);
                                m_Exception = new PACTwareExceptionUserMessage(msg);
                            }
                            catch (Exception exc)
                            {
                                m_Exception = exc;

                                msg = "Unable to load DTM <" + ((PWID.Interfaces.IPACTwareProjectNode)m_ProjectNode).Caption + ">\n\nError: " + exc.Message;
                                if (exc.InnerException != null)
                                {
                                    msg += "\n        " + exc.InnerException.Message;
                                }                        
                            }
                        }                    

                        // The cached failure is handed back on every miss, including misses that
                        // made no attempt to open.
                        exception = m_Exception;
                    }
                }

                if (verbose && msg != "")
                {
                    PWDebug.ShowError(m_ProjectNode, msg);
                    m_ProjectNode.UpdateCaption(true);
                }
            }

            return proxy;
        }


        public void DestroyClass()
        {
            // Clearing the node first makes later GetProxy calls return null instead of opening
            // the DTM again.
            m_ProjectNode = null;

            IntDestroyProxy(true);
        }

        public void DestroyProxy()
        {
            IntDestroyProxy(true);
        }

        /// <summary>
        /// Example: two GetProxy calls give a count of 2. One Dispose lowers it to 1 and keeps the
        /// proxy. The second lowers it to 0, then disposes and clears the proxy, so the next
        /// GetProxy opens a new one.
        /// </summary>
        private void IntDestroyProxy(bool force)
        {
            IDTMProxy proxy = null;

            lock (m_LockObject)
            {
                if (force)
                {
                    m_ReferenceCount = 0;
                }
                else
                {
                    m_ReferenceCount--;
                    if (m_ReferenceCount < 0)
                    {
                        m_ReferenceCount = 0;
                    }
                }

                if (m_ReferenceCount == 0)
                {
                    proxy = m_Proxy;
                    m_Proxy = null;
                }

                if (proxy != null)
                {
                    proxy.Dispose();
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases one reference only, unlike DestroyProxy, so each GetProxy should be paired with
        /// one Dispose.
        /// </summary>
        public void Dispose()
        {
            IntDestroyProxy(false);    
        }

        #endregion

    }

    #endregion

}
