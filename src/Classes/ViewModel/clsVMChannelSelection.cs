/*
 * Turns the selector's ChannelCol into numbered rows and preselects the first one. When the
 * command runs, it passes the selected row's name back to the selector and then closes the UI
 * through the given callback.
 */
using PWDO_FDT.Classes.Helpers;
using PWUtil.WPF.Classes.General;
using PWUtil.WPF.Classes.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace PWDO_FDT.Classes.ViewModel
{
    class clsVMChannelSelection : clsVMBase
    {
        private clsDTMChannelSelector m_ChannelSelector;
        private Action m_CloseUi;

        public clsVMChannelSelection(clsDTMChannelSelector channelselector, Action closeui)
        {
            m_ChannelSelector = channelselector;
            this.m_CloseUi = closeui;

            this.CommandSetSelectedChannelId = new clsCommand(CommandSetSelectedChannelId_Action);

            this.ChannelList = new ObservableCollection<clsVMChannelNode>();
            int pos = 0;
            foreach (var ch in channelselector.ChannelCol)
            {
                // The counter is incremented before use, so rows are numbered from 1 in the order
                // ChannelCol enumerates them.
                pos += 1;
                ChannelList.Add(new clsVMChannelNode(pos, ch));
            }
            // Preselecting row 1 lets the command report a channel without any user click. An
            // empty ChannelCol leaves SelectedItem null.
            if (ChannelList.Count > 0)
            {
                SelectedItem = this.ChannelList[0];
            }
        }

        public bool IsSorted
        {
            // This is a constant; nothing in this class sorts ChannelList.
            get { return true; }
        }
        public ObservableCollection<clsVMChannelNode> ChannelList { get; private set; }
        public clsVMChannelNode SelectedItem { get; set; }

        #region Commands

        public ICommand CommandSetSelectedChannelId { get; private set; }

        private void CommandSetSelectedChannelId_Action(object parameter)
        {
            try
            {
                PWUtil5.PWDebug.TraceIn();
                // With no selection, the selector is not called, but the UI still closes below.
                if (SelectedItem != null)
                {
                    // The selector receives the row's device name, not its position.
                    m_ChannelSelector.SetSelectedChannel(SelectedItem.Name);
                }
                m_CloseUi();
                PWUtil5.PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWUtil5.PWDebug.ShowException(ex);
            }
        }

        #endregion
    }
}
