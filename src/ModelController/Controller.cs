/*
 * Abstract base that fronts a host model tree addressed by uint handles: its public methods
 * forward to the protected On... hooks a subclass implements and raise the matching events around
 * them. Alongside the host tree it keeps a handle-to-ModelType cache, which AddType fills and
 * GetType reads, plus the current selection list. Insert and remove events fire before and after
 * the hook whatever the hook returns. ModelChanged and ModelLoaded fire only when the hooks report
 * success.
 */
using System.Collections.Generic;

namespace ModelController
{
    public abstract class Controller
    {
        public delegate void ModelTypeEventHandler(ModelType item, Controller ctrlr);
        public delegate void ModelSelectEventHandler(List<ModelType> items, Controller ctrlr);
        public delegate void ModelEventHandler(Controller ctrlr);

        #region ModelEvent
        public event ModelTypeEventHandler ModelInserting;
        public event ModelTypeEventHandler ModelInserted;
        public event ModelTypeEventHandler ModelRemoving;
        public event ModelTypeEventHandler ModelRemoved;
        public event ModelTypeEventHandler ModelChanged;
        public event ModelSelectEventHandler ModelSelectChanged;
        public event ModelEventHandler ModelLoaded;

        #endregion

        private ModelData _modelData;

        /// <summary>
        /// Cache of wrappers keyed by handle. A handle never passed to AddType, or dropped by
        /// ClearTypes, reads back as null from GetType.
        /// </summary>
        protected Dictionary<uint, ModelType> _modelTypes;
        /// <summary>
        /// The selection itself. ModelSelectChanged listeners receive this list, not a copy.
        /// </summary>
        protected List<ModelType> _selectedTypes;

        #region Interface
        public abstract uint GetParent(uint handle);
        public abstract int GetChildren(uint handle, List<uint> hChildren);
        public abstract string GetTypeName(uint handle);
        public abstract string GetTypeAttribute(uint handle, string attrName);
        public abstract void GetChildrenType(uint handle, string typeName, List<uint> hChildren);

        protected abstract uint OnCreateHandle(string sType);
        protected abstract bool OnInsertChild(ModelType item, uint hParent, uint hAfter);
        protected abstract bool OnRemveChild(ModelType item);
        protected abstract bool OnSetTypeAttribute(ModelType item, string attrName, string value);
        protected abstract ModelType OnAddType(uint handle, string sType);
        protected abstract void OnSeletctType(List<ModelType> items);
        protected abstract bool OnOpenDocument(string name);
        protected abstract bool OnNewDocument(string name);
        protected abstract bool OnSaveDocument(string name);
        protected abstract bool AfterDocumentOpened(string name);


  
        #endregion

        public Controller()
        {
            _selectedTypes = new List<ModelType>();
            _modelTypes = new Dictionary<uint, ModelType>();
        }

        public uint CreateHandle(string sType)
        {
            return OnCreateHandle(sType);
        }

        public bool InsertChild(ModelType item, uint hParent, uint hAfter = 0, bool bAddUndoRedo = true)
        {
            if (this.ModelInserting != null)
                ModelInserting(item, this);

            // The handles are recorded on the item after the hook runs, even when it returns
            // false, and then ModelInserted fires. The hook's result is the return value.
            bool bFlag = OnInsertChild(item, hParent, hAfter);
            item.ParentHandle = hParent;
            item.AfterHandle = hAfter;

            if (this.ModelInserted != null)
                ModelInserted(item, this);

            return bFlag;

        }

        public bool RemoveChild(ModelType item, bool bAddUndoRedo = true)
        {
            if (this.ModelRemoving != null)
                ModelRemoving.Invoke(item, this);

            // ModelRemoved fires next whether or not the hook succeeded.
            bool bFlag = OnRemveChild(item);

            if (this.ModelRemoved != null)
                ModelRemoved.Invoke(item, this);

            return bFlag;
        }

        public void SelectType(List<ModelType> items,bool bClearOldSelection = true)
        {
            // If the selection list itself were passed back in, clearing it would leave nothing to
            // add and the selection would end up empty. This reference check makes that call do
            // nothing.
            if (_selectedTypes == items)
                return;

            if (bClearOldSelection)
                _selectedTypes.Clear();
            // When the old selection is not cleared, items already selected are appended again as
            // duplicates. The hook gets only the new items, while listeners get the whole
            // selection.
            _selectedTypes.AddRange(items);
            
            OnSeletctType(items);
            if (this.ModelSelectChanged != null)
                ModelSelectChanged.Invoke(_selectedTypes,this);
        }

        public ModelType GetType(uint handle)
        {
            if (_modelTypes.ContainsKey(handle))
            {
                return _modelTypes[handle];
            }
            return null;
        }

        public ModelType GetParentType(uint handle)
        {
            // Returns null when the parent handle reported by the host has no cached wrapper.
            return GetType(this.GetParent(handle));
        }

        public void ClearTypes()
        {
            _modelTypes.Clear();
        }

        public ModelType AddType(uint handle,uint hParent,string sType)
        {
            // A null wrapper is returned as is and is not cached. Otherwise it replaces any
            // earlier entry for the same handle and gets its parent handle, while its AfterHandle
            // is left untouched.
            ModelType type = OnAddType(handle, sType);

            if (type != null)
            {
                type.ParentHandle = hParent;
                _modelTypes[handle] = type;
            }

            return type;
        }

        public bool SetTypeAttribute(ModelType item,string attrName,string value, bool bNotify = true)
        {
            bool bFlag = OnSetTypeAttribute(item, attrName, value);

            // ModelChanged needs both a successful hook and bNotify. With bNotify false the
            // attribute is still applied, but without an event.
            if (bFlag)
            {
                if (bNotify)
                {
                    if (this.ModelChanged != null)
                        ModelChanged(item, this);
                }
            }
            return bFlag;
        }

        public bool NewDocument(string name, string path="")
        {
            bool bFlag = OnNewDocument(name);
            // A null or empty path skips AfterDocumentOpened. So NewDocument("a") raises
            // ModelLoaded once OnNewDocument returns true, while NewDocument("a", "p") also needs
            // AfterDocumentOpened("p") to succeed.
            if (bFlag && !string.IsNullOrEmpty(path))
                bFlag = AfterDocumentOpened(path);
            if (bFlag && this.ModelLoaded != null)
                ModelLoaded(this);
            return bFlag;
        }

        /// <summary>
        /// 打开模型文档
        /// </summary>
        /// <param name="name">文档路径名称</param>
        /// <returns>true/false 是否打开成功</returns>
        public bool OpenDocument(string name)
        {
            bool bFlag = OnOpenDocument(name);
            // The && short-circuit skips AfterDocumentOpened when the open failed, and a failure
            // in either step suppresses ModelLoaded.
            bFlag = bFlag && AfterDocumentOpened(name);
            if (bFlag && this.ModelLoaded != null)
                ModelLoaded(this);
            
            return bFlag;
        }

        /// <summary>
        /// 保存模型文档
        /// </summary>
        /// <param name="name">要保存的文档路径名称</param>
        /// <returns>true/false 成功是否</returns>
        public bool SaveDocument(string name)
        {
            // Saving raises no event.
            return OnSaveDocument(name);
        }



    }
}
