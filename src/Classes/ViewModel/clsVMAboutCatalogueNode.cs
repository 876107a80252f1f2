/*
 * A view model with one close command that runs the callback given to the constructor. Any
 * exception thrown during that run is caught and handed to PWDebug.ShowException, so it does not
 * escape the command.
 */
using PWUtil.WPF.Classes.General;
using System;

namespace PWDO_FDT.Classes.ViewModel
{
    class clsVMAboutCatalogueNode : PWUtil.WPF.Classes.ViewModel.clsVMBase
    {
        private Action m_CloseUi;

        public clsVMAboutCatalogueNode(Action closeui)
        {
            // The callback is only stored here and is invoked each time CommandClose executes.
            this.m_CloseUi = closeui;
            this.CommandClose = new clsCommand(CommandClose_Action);
        }

        public System.Windows.Input.ICommand CommandClose { get; private set; }

        private void CommandClose_Action(object parameter)
        {
            try
            {
                PWUtil5.PWDebug.TraceIn();
                this.m_CloseUi();
                PWUtil5.PWDebug.TraceOut();
            }
            catch (Exception ex)
            {
                PWUtil5.PWDebug.ShowException(ex);
            }
        }
    }
}
