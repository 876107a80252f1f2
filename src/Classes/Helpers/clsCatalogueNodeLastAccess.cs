/*
 * Records, for each catalogue entry, when it was last added to a project, and keeps these dates in
 * a text file in the common application settings folder. The entries live in one static dictionary
 * keyed "dtmid|dtmname". The dictionary is loaded from the file on the first get or set, and
 * SaveNodeList writes it back once a set has changed it. Every access to the static state locks
 * the dictionary.
 */
using PWID.Classes;
using PWUtil5;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PWDO_FDT.Classes.Helpers
{
    internal class clsCatalogueNodeLastAccess
    {
        private const string CLASTCATALOGUEACCESSDATEFILE = "LastCatalogueNodeAccess.dat";

        private static Dictionary<string, clsCatalogueNodeLastAccess> m_NodeList = new Dictionary<string, clsCatalogueNodeLastAccess>();

        /// <summary>
        /// Set by SetLastCatalogueNodeAddDate and checked by SaveNodeList, which writes nothing
        /// while it is false.
        /// </summary>
        private static bool m_NodeListChanged = false;

        /// <summary>
        /// Null until the first load. A non-null value marks the load as done, so the file is read
        /// at most once per process.
        /// </summary>
        private static string m_StateFileName = null;
  
        public clsCatalogueNodeLastAccess(String dtmid, DateTime lastadddate)
        {
            DtmId = dtmid;
            LastAddDate = lastadddate;
        }
        public string DtmId { get; private set; }

        public DateTime LastAddDate { get; set; }

        private static void FillNodeList(clsPWDO pwdo)
        {
            try
            {
                lock (m_NodeList)
                {
                    if (m_StateFileName == null)
                    {
                        // Set before the path is built so that a failing load is not attempted
                        // again on a later call.
                        m_StateFileName = "";
                        m_StateFileName = Path.Combine(pwdo.PWPOUiKernel.SystemInformation.CommonAppSettingsPath, CLASTCATALOGUEACCESSDATEFILE);

                        // file exist ?
                        if (File.Exists(m_StateFileName))
                        {
                            // read content
                            var lines = File.ReadAllLines(m_StateFileName);
                            foreach (var line in lines)
                            {
                                // Each line is key;timestamp. Lines with fewer than two columns,
                                // or with a date not in the exact format, are skipped, and a
                                // repeated key keeps the value from its last line.
                                var columns = line.Split(';');
                                if (columns.Length >= 2)
                                {
                                    string dateString = columns[1];
                                    string format = "yyyy-MM-ddTHH:mm:ss";
                                    DateTime parseDateTime;
                                    if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parseDateTime))
                                    {
                                        m_NodeList[columns[0]] = new clsCatalogueNodeLastAccess(columns[0], parseDateTime);
                                    }
                                }

                                
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                PWDebug.ShowException(ex);
            }
        }

        public static DateTime? GetLastCatalogueNodeAddDate(clsPWDO pwdo, String dtmid, String dtmname)
        {
            DateTime? result = null;
            FillNodeList(pwdo);
            lock (m_NodeList)
            {
                // Uses the same composite key as SetLastCatalogueNodeAddDate, and returns null
                // when no entry exists for it.
                string key = dtmid + "|" + dtmname;
                if (m_NodeList.ContainsKey(key))
                {
                    result = m_NodeList[key].LastAddDate;
                }
            }

            return result;
        }

        public static void SetLastCatalogueNodeAddDate(clsPWDO pwdo, String dtmid, String dtmname, DateTime date)
        {
            FillNodeList(pwdo);
            lock (m_NodeList)
            {
                string key = dtmid + "|" + dtmname;
                // Overwrites any earlier date for the key. The entry's DtmId holds the whole
                // composite key, not the DTM id alone.
                m_NodeList[key] = new clsCatalogueNodeLastAccess(key, date);
                m_NodeListChanged = true;
            }
        }

        /// <summary>
        /// Rewrites the whole file from the dictionary. The file name is set whenever
        /// m_NodeListChanged is true, because only the setter sets that flag and it loads the list
        /// first.
        /// </summary>
        public static void SaveNodeList()
        {
            lock (m_NodeList)
            { 
                if (m_NodeListChanged)
                {
                    using (StreamWriter sw = new StreamWriter(m_StateFileName))
                    {
                        foreach (var node in m_NodeList)
                        {
                            // Dates are written to the second in the invariant culture, using the
                            // format FillNodeList parses, so fractions of a second are dropped.
                            sw.WriteLine(node.Key + ";" + node.Value.LastAddDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                        }
                        sw.Close();
                    }

                    // Called only after the writer has been closed, when the file holds its final
                    // content.
                    clsFile.AllowAllAccess(m_StateFileName);
                }
            }
        }
    }
}
