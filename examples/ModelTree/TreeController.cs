/*
 * Keeps a document as a table of nodes keyed by handle, each holding its type name, parent handle,
 * ordered child handles and attributes, and answers the Controller base's queries and On* hooks
 * from that table. Add takes a new handle, registers a TreeItem for it and links it under a
 * parent. Handle 0 means none: handles start at 1, and the root's parent is 0. Saving writes the
 * nodes in preorder; opening reads them back in file order and then rebuilds the item registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ModelController;

namespace ModelTree
{
    public class TreeNode
    {
        public string TypeName;
        public uint Parent;
        public List<uint> Children = new List<uint>();
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
    }

    /// <summary>
    /// A host's controller over an in-memory tree, saved as one line a node, parents first.
    /// </summary>
    public class TreeController : Controller
    {
        private Dictionary<uint, TreeNode> _nodes = new Dictionary<uint, TreeNode>();
        private uint _nextHandle = 1;
        private uint _root;

        public uint Root
        {
            get { return _root; }
        }

        /// <summary>
        /// An hAfter of 0 matches no child, so the item goes last; for children [2, 3] and hAfter
        /// 2, the new handle lands between them. The node is created before AddType so that
        /// OnAddType can find it, and Create runs before the insert so the item already prints its
        /// name in the insert events.
        /// </summary>
        public ModelType Add(string sType, uint hParent, uint hAfter = 0)
        {
            ModelType item = AddType(CreateHandle(sType), hParent, sType);
            item.Create(this);
            InsertChild(item, hParent, hAfter);
            return item;
        }

        public string Describe(uint handle)
        {
            TreeNode node = Node(handle);
            return node.TypeName + "#" + handle + string.Concat(node.Attributes.Select(a => " " + a.Key + "=" + a.Value));
        }

        /// <summary>
        /// Returns null for an unknown handle rather than throwing; the getters below rely on that.
        /// </summary>
        private TreeNode Node(uint handle)
        {
            TreeNode node;
            _nodes.TryGetValue(handle, out node);
            return node;
        }

        public override uint GetParent(uint handle)
        {
            return Node(handle)?.Parent ?? 0;
        }

        /// <summary>
        /// Appends to hChildren without clearing it and returns its full count, earlier entries
        /// included.
        /// </summary>
        public override int GetChildren(uint handle, List<uint> hChildren)
        {
            TreeNode node = Node(handle);
            if (node != null)
                hChildren.AddRange(node.Children);
            return hChildren.Count;
        }

        public override string GetTypeName(uint handle)
        {
            return Node(handle)?.TypeName;
        }

        public override string GetTypeAttribute(uint handle, string attrName)
        {
            string value = null;
            TreeNode node = Node(handle);
            if (node != null)
                node.Attributes.TryGetValue(attrName, out value);
            return value;
        }

        public override void GetChildrenType(uint handle, string typeName, List<uint> hChildren)
        {
            List<uint> hAll = new List<uint>();
            GetChildren(handle, hAll);
            hChildren.AddRange(hAll.Where(h => GetTypeName(h) == typeName));
        }

        protected override uint OnCreateHandle(string sType)
        {
            uint handle = _nextHandle++;
            _nodes[handle] = new TreeNode { TypeName = sType };
            return handle;
        }

        protected override bool OnInsertChild(ModelType item, uint hParent, uint hAfter)
        {
            TreeNode node = Node(item.Handle);
            TreeNode parent = Node(hParent);
            if (node == null || parent == null)
                return false;

            // Unlinking from the old parent first lets this also serve as a move; an unlinked node
            // has parent 0, which finds no node.
            TreeNode oldParent = Node(node.Parent);
            if (oldParent != null)
                oldParent.Children.Remove(item.Handle);

            // IndexOf gives -1 when hAfter is not a child, which appends the item; otherwise the
            // item goes just after hAfter.
            int index = parent.Children.IndexOf(hAfter);
            parent.Children.Insert(index < 0 ? parent.Children.Count : index + 1, item.Handle);
            node.Parent = hParent;
            return true;
        }

        protected override bool OnRemveChild(ModelType item)
        {
            TreeNode parent = Node(GetParent(item.Handle));
            if (parent != null)
                parent.Children.Remove(item.Handle);
            // Children are not touched here; the result says whether the node existed.
            _modelTypes.Remove(item.Handle);
            return _nodes.Remove(item.Handle);
        }

        protected override bool OnSetTypeAttribute(ModelType item, string attrName, string value)
        {
            TreeNode node = Node(item.Handle);
            if (node == null || string.IsNullOrEmpty(attrName))
                return false;

            node.Attributes[attrName] = value;
            return true;
        }

        protected override ModelType OnAddType(uint handle, string sType)
        {
            // No item is made for a handle without a node, so AddType on an unknown handle yields
            // null.
            return Node(handle) == null ? null : new TreeItem(handle);
        }

        protected override void OnSeletctType(List<ModelType> items)
        {
            // no view to highlight the selection in
        }

        protected override bool OnNewDocument(string name)
        {
            _nodes.Clear();
            _nextHandle = 1;
            // The root is made here directly rather than by Add, so it gets handle 1 and parent 0
            // without any insert events.
            _root = OnCreateHandle(name);
            return AfterDocumentOpened(name);
        }

        protected override bool OnSaveDocument(string name)
        {
            List<string> lines = new List<string>();
            // Preorder puts each parent's line before its children's lines, which OnOpenDocument
            // needs.
            Write(_root, lines);
            File.WriteAllLines(name, lines);
            return true;
        }

        private void Write(uint handle, List<string> lines)
        {
            TreeNode node = _nodes[handle];
            // The fields are tab-separated: handle, parent, type name, then one key=value field
            // per attribute, e.g. 3, 2, Seat, color=red.
            lines.Add(handle + "\t" + node.Parent + "\t" + node.TypeName
                + string.Concat(node.Attributes.Select(a => "\t" + a.Key + "=" + a.Value)));
            foreach (var child in node.Children)
                Write(child, lines);
        }

        protected override bool OnOpenDocument(string name)
        {
            // State is cleared before the file check, so a missing file leaves no root and returns
            // false.
            _nodes.Clear();
            _nextHandle = 1;
            _root = 0;
            if (!File.Exists(name))
                return false;

            foreach (var line in File.ReadAllLines(name))
            {
                string[] fields = line.Split('\t');
                uint handle = uint.Parse(fields[0]);
                TreeNode node = new TreeNode { Parent = uint.Parse(fields[1]), TypeName = fields[2] };
                foreach (var attr in fields.Skip(3))
                {
                    int eq = attr.IndexOf('=');
                    node.Attributes[attr.Substring(0, eq)] = attr.Substring(eq + 1);
                }
                _nodes[handle] = node;
                if (node.Parent == 0)
                    _root = handle;
                else
                    _nodes[node.Parent].Children.Add(handle);
                // Keeps new handles past the largest one read; e.g. handles 1 to 6 leave the next
                // at 7.
                _nextHandle = Math.Max(_nextHandle, handle + 1);
            }
            return true;
        }

        protected override bool AfterDocumentOpened(string name)
        {
            // Drops the old items and registers a fresh one for each node; returns false when no
            // root was read, as for an empty file.
            ClearTypes();
            foreach (var handle in _nodes.Keys)
                AddType(handle, GetParent(handle), GetTypeName(handle)).Create(this);
            return _root != 0;
        }
    }
}
