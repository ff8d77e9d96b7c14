using ModelController;

namespace ModelTree
{
    /// <summary>
    /// Moves a subtree under a new parent, node by node.
    /// </summary>
    public class TreeInserter : ModelInserter
    {
        public TreeInserter(Controller ctrlr, uint hParent, uint hAfter = 0)
            : base(ctrlr, hParent, hAfter)
        {
        }

        /// <summary>
        /// Called for each node of the moved subtree. It asks the controller to re-parent the node
        /// under hParent.
        /// </summary>
        protected override EAction OnBegin(uint handle, uint hParent, uint hAfter = 0)
        {
            if (_controller.InsertChild(_controller.GetType(handle), hParent, hAfter))
                return EAction.EActionContinue;
            // OnInsertChild refuses an unknown parent or node. The test shows that nothing moves
            // in that case.
            return EAction.EActionReject;
        }
    }
}
