/*
 * A read-only row for the channel list. It holds a position, the node's device name and the
 * captions of the node's children joined by "; ". For example, children A and B give "A; B".
 */
using PWID.Interfaces;
using PWUtil.WPF.Classes.ViewModel;

namespace PWDO_FDT.Classes.ViewModel
{
    class clsVMChannelNode : clsVMBase
    {
        public clsVMChannelNode(int position, IPACTwareProjectNode node)
        {
            this.Position = position;
            this.Name = node.DeviceName;
            string assignedto = "";
            foreach(var child in node.Children)
            {
                // The separator is added only once the text is non-empty, so there is no leading
                // "; ". A node with no children leaves AssignedTo empty.
                assignedto += (assignedto != "" ? "; " : "") + child.Caption;
            }
            AssignedTo = assignedto;
        }

        public int Position
        {
            get;
            private set;
        }
        public string Name
        {
            get;
            private set;
        }
        public string AssignedTo
        {
            get;
            private set;
        }
    }
}
