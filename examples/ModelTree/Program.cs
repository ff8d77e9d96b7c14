/*
 * Walks a TreeController through a demo: it builds a small car tree, selects items, sets
 * attributes, prints and saves the tree, then removes, moves and reopens. Every controller is
 * passed through Watch first, so each insert, remove, change, selection and load is echoed,
 * indented under the current step heading. The save happens before the removal and the move, so
 * the reopened copy prints the earlier shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ModelController;

namespace ModelTree
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // The first argument, if given, is the folder for car.tree; otherwise the system temp
            // folder is used.
            string file = Path.Combine(args.Length > 0 ? args[0] : Path.GetTempPath(), "car.tree");
            TreeController ctrl = Watch(new TreeController());

            Step("new document");
            ctrl.NewDocument("Car");

            Step("insert items, Engine after Body");
            ModelType body = ctrl.Add("Body", ctrl.Root);
            ModelType wheels = ctrl.Add("Wheels", ctrl.Root);
            // Passing Body as hAfter puts Engine right after Body, so the root's children read
            // Body, Engine, Wheels.
            ModelType engine = ctrl.Add("Engine", ctrl.Root, body.Handle);
            ModelType seat = ctrl.Add("Seat", body.Handle);
            ctrl.Add("Spring", ctrl.Add("Cushion", seat.Handle).Handle);
            ctrl.Add("Belt", seat.Handle);
            ctrl.Add("Wheel", wheels.Handle);

            Step("select Body, then add Engine");
            ctrl.SelectType(new List<ModelType> { body });
            // Passing false adds Engine to the existing selection instead of replacing it, so the
            // event lists both Body and Engine.
            ctrl.SelectType(new List<ModelType> { engine }, false);

            Step("set attributes");
            ctrl.SetTypeAttribute(engine, "power", "90kW");
            // OnSetTypeAttribute refuses an empty name, so this prints False.
            Console.WriteLine("empty name accepted: " + ctrl.SetTypeAttribute(engine, "", "x"));

            Step("tree");
            new TreePrinter(ctrl, Console.Out).Apply(ctrl.Root);
            Console.WriteLine("saved to " + file + ": " + ctrl.SaveDocument(file));

            Step("remove Wheels");
            // Wheel is removed before Wheels, and each gets its own removing and removed lines.
            wheels.Remove();

            Step("move Seat under a new Frame");
            ModelType frame = ctrl.Add("Frame", ctrl.Root);
            new TreeInserter(ctrl, frame.Handle).Apply(seat.Handle);

            Step("tree");
            new TreePrinter(ctrl, Console.Out).Apply(ctrl.Root);

            Step("open the saved file in a new controller");
            TreeController copy = Watch(new TreeController());
            Console.WriteLine("opened: " + copy.OpenDocument(file));
            new TreePrinter(copy, Console.Out).Apply(copy.Root);
        }

        private static void Step(string title)
        {
            Console.WriteLine("== " + title);
        }

        private static TreeController Watch(TreeController ctrl)
        {
            ctrl.ModelInserting += (item, c) => Console.WriteLine("  inserting " + item);
            ctrl.ModelInserted += (item, c) => Console.WriteLine("  inserted " + item + " under #" + item.ParentHandle);
            ctrl.ModelRemoving += (item, c) => Console.WriteLine("  removing " + item);
            ctrl.ModelRemoved += (item, c) => Console.WriteLine("  removed " + item);
            ctrl.ModelChanged += (item, c) => Console.WriteLine("  changed " + item);
            ctrl.ModelSelectChanged += (items, c) => Console.WriteLine("  selection: " + string.Join(", ", items));
            ctrl.ModelLoaded += c => Console.WriteLine("  loaded");
            return ctrl;
        }
    }
}
