/*
 * Holds a node id and its parent node id, read-only after construction; the constructor takes the
 * parent first.
 */
namespace PWDO_FDT.Classes.Helpers
{
    class clsTopologyAddNode
    {
        public readonly string NodeId;
        
        public readonly string ParentNodeId;

        public clsTopologyAddNode(string parentnodeid, string nodeid)
        {
            ParentNodeId = parentnodeid;
            NodeId = nodeid;
        }
    }
}
