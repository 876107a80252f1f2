namespace PWDO_FDT.Classes.Helpers
{
    /// <summary>
    /// Klasse um ggf. Label von DTMs austauschen zu können
    /// </summary>
    internal class clsLabel
    {
        private string m_Label;
        public readonly string Key;
        public readonly string DefaultLabel;

        /// <summary>
        /// Label starts as the default and can be replaced. Key and DefaultLabel cannot be changed.
        /// </summary>
        public clsLabel(string key, string defaultlabel)
        {
            Key = key;
            DefaultLabel = defaultlabel;
            m_Label = defaultlabel;
        }

        public string Label {
            get { return m_Label; }
            set { m_Label = value; }
        }
    }
}
