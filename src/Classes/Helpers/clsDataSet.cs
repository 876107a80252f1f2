/*
 * Immutable pair of a key string and a data string, each stored once by the constructor and
 * exposed read-only.
 */
namespace PWDO_FDT.Classes.Helpers
{
    class clsDataSet
    {
        private string m_Key;
        private string m_Data;

        public string Key
        {
            get { return m_Key; }
        }

        public string Data
        {
            get { return m_Data; }
        }

        public clsDataSet(string key, string data)
        {
            m_Key = key;
            m_Data = data;
        }
    }
}
