/*
 * Base wrapper for one node of the controller's tree, holding its own handle, its parent handle
 * and its after handle. Create binds the first controller passed to it and then calls Update;
 * until a controller is bound, Remove and IsParent return false. Remove deletes the subtree
 * bottom-up through Controller.RemoveChild. IsParent walks the chain of cached ancestors.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ModelController
{
    public abstract class ModelType
    {
        private Controller _controller;

        protected uint _handle;
        protected uint _parentHandle;
        protected uint _afterHandle;

        /// <summary>
        /// 在模型属性面板编辑UI
        /// </summary>
        /// <param name="ctrlr">模型控制类</param>
        public abstract void Edit(Controller ctrlr);

        /// <summary>
        /// 更新拓扑等图形显示
        /// </summary>
        /// <param name="ctrlr">模型控制类</param>
        public abstract void Update(Controller ctrlr);

        public ModelType(uint handle)
        {
            _handle = handle;
        }

        [Browsable(false)]
        public Controller Controller
        {
            get { return _controller; }
        }
        

        [Browsable(false)]
        public uint Handle
        {
            get { return _handle; }
            set { _handle = value; }
        }

        [Browsable(false)]
        public uint ParentHandle
        {
            get { return _parentHandle; }
            set { _parentHandle = value; }
        }
        
        [Browsable(false)]
        public uint AfterHandle
        {
            get { return _afterHandle; }
            set { _afterHandle = value; }
        }


        public virtual void Create(Controller ctrlr)
        {
            // Only the first controller is kept. A later Create with a different controller still
            // calls Update with that one.
            if (_controller == null)
            {
                _controller = ctrlr;
            }

            Update(ctrlr);
        }

        public virtual bool Remove()
        {
            if (_controller == null)
                return false;

            List<uint> hChildren = new List<uint>();
            _controller.GetChildren(_handle, hChildren);
            // Children are removed before this node. Child handles that have no cached wrapper are
            // skipped, together with their own subtrees. The children's results are ignored, so
            // the return value reflects only this node's RemoveChild.
            foreach(var childHandle in hChildren)
            {
                var childType = _controller.GetType(childHandle);

                if (childType != null)
                    childType.Remove();

            }
            return _controller.RemoveChild(this);

        }

        /// <summary>
        /// Matches any ancestor, not only the direct parent. Example: for node 3 under 2 under 1,
        /// IsParent(1) looks up 2, finds no match and recurses into 2, which finds 1. The walk
        /// stops with false at the first ancestor that is missing from the cache.
        /// </summary>
        public bool IsParent(uint handle)
        {

            if (_controller == null)
                return false;

            ModelType type = _controller.GetType(this._parentHandle);

            if (type == null)
                return false;

            if (type._handle == handle)
                return true;

            return type.IsParent(handle);

        }
    }
}
