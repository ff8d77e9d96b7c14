/*
 * Runs a depth-first pass over the controller's tree. Apply calls Begin on a handle, recurses into
 * the children that Controller.GetChildren lists, in their order, and then calls End. The EAction
 * each call returns decides whether the walk descends, skips or halts.
 */
using System.Collections.Generic;

namespace ModelController
{
    public abstract class ModelAction
    {
        public enum EAction
        {
            EActionStop = -1,
            EActionReject = 0,
            EActionContinue = 1,
        }

        protected Controller _controller;


        protected abstract EAction Begin(uint handle);
        protected abstract EAction End(uint handle);
        public ModelAction(Controller ctrlr)
        {
            _controller = ctrlr;
        }

        public EAction Apply(uint handle)
        {
            EAction act = Begin(handle);

            if (act == EAction.EActionContinue)
            {
                List<uint> hChildren = new List<uint>();
                _controller.GetChildren(handle, hChildren);

                foreach (var child in hChildren)
                {
                    // A Stop from a child ends the loop and is passed upward, so End is skipped
                    // here and in every ancestor. A Reject moves on to the next sibling. End runs
                    // when the last child returned Continue or Reject.
                    act = Apply(child);
                    if (act == EAction.EActionContinue) continue;
                    else if (act == EAction.EActionStop) break;

                }

                if (act == EAction.EActionContinue || act == EAction.EActionReject)
                    End(handle);
            }
            return act;
        }
    }
}
