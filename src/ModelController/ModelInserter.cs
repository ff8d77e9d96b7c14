/*
 * A tree walk that tracks the parent for each visited node. OnBegin receives the current parent
 * and the fixed after handle. A Continue makes the node the parent for its children until End
 * restores the parent reported by the host.
 */
namespace ModelController
{
    public abstract class ModelInserter :ModelAction
    {
        private uint _currParentHandle;
        private uint _afterHandle;

        protected abstract EAction OnBegin(uint handle, uint hParent, uint hAfter = 0);

        public ModelInserter(Controller ctrlr, uint hParent,uint hAfter = 0)
            : base(ctrlr)
        {
            _currParentHandle = hParent;
            _afterHandle = hAfter;
        }



        protected override EAction Begin(uint handle)
        {
            EAction act = EAction.EActionContinue;

            if (_controller != null)
            {
                act = OnBegin(handle, _currParentHandle, _afterHandle);

                // Any result other than Continue becomes Stop, which halts the whole walk.
                if (act == EAction.EActionContinue)
                {
                    _currParentHandle = handle;
                }
                else
                    act = EAction.EActionStop;
            }

            return act;
        }

        protected override EAction End(uint handle)
        {
            _currParentHandle = _controller.GetParent(handle);
            return EAction.EActionContinue;
        }
    }
}
