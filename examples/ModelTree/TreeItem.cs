/*
 * A model item that caches its node's type name when Update runs and shows it with its handle,
 * e.g. Seat#3, in event output and test logs; Edit does nothing.
 */
using ModelController;

namespace ModelTree
{
    public class TreeItem : ModelType
    {
        private string _name;

        public TreeItem(uint handle)
            : base(handle)
        {
        }

        public string Name
        {
            get { return _name; }
        }

        public override void Edit(Controller ctrlr)
        {
            // no property panel in a console example
        }

        public override void Update(Controller ctrlr)
        {
            _name = ctrlr.GetTypeName(_handle);
        }

        public override string ToString()
        {
            return _name + "#" + _handle;
        }
    }
}
