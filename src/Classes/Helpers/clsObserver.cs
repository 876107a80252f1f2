namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Hilfsklasse, um die IDs zu den Observerklassen zuzuordnen
    /// </summary>
    internal class clsObserver
    {        
        private string m_Id;
        internal string Id {
            get { return m_Id; }
        }

        private object m_Observer;
        internal object Observer {
            get { return m_Observer; }
        }

        public clsObserver(string id, object observer)
        {
            m_Id = id;
            m_Observer = observer;
        }
    }
}
