using System.IO;
using ModelController;

namespace ModelTree
{
    /// <summary>
    /// Writes each node of a subtree on a line of its own, indented by its depth.
    /// </summary>
    public class TreePrinter : ModelAction
    {
        private TextWriter _writer;
        private int _depth;

        public TreePrinter(TreeController ctrlr, TextWriter writer)
            : base(ctrlr)
        {
            _writer = writer;
        }

        protected override EAction Begin(uint handle)
        {
            // The depth is read before it is incremented, so children print two spaces deeper than
            // their parent.
            _writer.WriteLine(new string(' ', 2 * _depth++) + ((TreeController)_controller).Describe(handle));
            return EAction.EActionContinue;
        }

        protected override EAction End(uint handle)
        {
            // This must pair with Begin. A walk that ends early would leave the depth raised for
            // the next use.
            _depth--;
            return EAction.EActionContinue;
        }
    }
}
