/*
 * Checks the Controller base through TreeController, TreeItem, TreePrinter and TreeInserter. Each
 * test starts from a new Car document, whose root is Car#1 and whose later handles count up from 2
 * in Add order, and compares whole trees as strings from Print. Event order is checked by logging
 * handler calls into lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ModelTree;
using Xunit;
using EAction = ModelController.ModelAction.EAction;

namespace ModelController.Tests
{
    public class ControllerTests
    {
        private static TreeController NewCar()
        {
            TreeController ctrl = new TreeController();
            ctrl.NewDocument("Car");
            return ctrl;
        }

        private static string Print(TreeController ctrl)
        {
            // Setting NewLine to / turns the printed tree into one string, with each level
            // indented two more spaces, e.g. Car#1/  A#2/.
            StringWriter writer = new StringWriter { NewLine = "/" };
            new TreePrinter(ctrl, writer).Apply(ctrl.Root);
            return writer.ToString();
        }

        [Fact]
        public void AddTypeRegistersTypesUntilCleared()
        {
            TreeController ctrl = NewCar();
            ModelType body = ctrl.Add("Body", ctrl.Root);

            Assert.Same(body, ctrl.GetType(body.Handle));
            Assert.Same(ctrl.GetType(ctrl.Root), ctrl.GetParentType(body.Handle));
            // No node 99 exists, so OnAddType returns null and nothing is registered.
            Assert.Null(ctrl.AddType(99, ctrl.Root, "Ghost"));
            Assert.Null(ctrl.GetType(99));
            ctrl.ClearTypes();
            Assert.Null(ctrl.GetType(body.Handle));
        }

        [Fact]
        public void InsertChildPutsTheItemAfterHAfterAndRaisesInsertingThenInserted()
        {
            TreeController ctrl = NewCar();
            ModelType a = ctrl.Add("A", ctrl.Root);
            ctrl.Add("B", ctrl.Root);
            List<string> log = new List<string>();
            ctrl.ModelInserting += (item, c) => log.Add("inserting " + item);
            ctrl.ModelInserted += (item, c) => log.Add("inserted " + item);

            ModelType x = ctrl.Add("X", ctrl.Root, a.Handle);

            // X gets handle 4 as the next handle, yet it sits right after A because of hAfter.
            Assert.Equal("Car#1/  A#2/  X#4/  B#3/", Print(ctrl));
            Assert.Equal(ctrl.Root, x.ParentHandle);
            Assert.Equal(a.Handle, x.AfterHandle);
            Assert.Equal(new[] { "inserting X#4", "inserted X#4" }, log);
        }

        [Fact]
        public void RemoveTakesTheSubtreeChildrenFirst()
        {
            TreeController ctrl = NewCar();
            ModelType body = ctrl.Add("Body", ctrl.Root);
            ModelType seat = ctrl.Add("Seat", body.Handle);
            List<string> log = new List<string>();
            ctrl.ModelRemoving += (item, c) => log.Add("removing " + item);
            ctrl.ModelRemoved += (item, c) => log.Add("removed " + item);

            Assert.True(body.Remove());

            // Children go first: Seat is removed, with both events, before Body.
            Assert.Equal(new[] { "removing Seat#3", "removed Seat#3", "removing Body#2", "removed Body#2" }, log);
            Assert.Equal("Car#1/", Print(ctrl));
            // A new TreeItem for the removed handle, never attached by Create, cannot be removed.
            Assert.False(new TreeItem(seat.Handle).Remove());
        }

        [Fact]
        public void SelectTypeReplacesOrAddsAndReportsTheWholeSelection()
        {
            TreeController ctrl = NewCar();
            ModelType a = ctrl.Add("A", ctrl.Root);
            ModelType b = ctrl.Add("B", ctrl.Root);
            List<ModelType> seen = null;
            ctrl.ModelSelectChanged += (items, c) => seen = new List<ModelType>(items);

            ctrl.SelectType(new List<ModelType> { a });
            // Passing false adds B to the selection, and the event reports the whole selection.
            ctrl.SelectType(new List<ModelType> { b }, false);
            Assert.Equal(new[] { a, b }, seen);

            // The default replaces the selection.
            ctrl.SelectType(new List<ModelType> { b });
            Assert.Equal(new[] { b }, seen);
        }

        [Fact]
        public void SetTypeAttributeNotifiesOnlyWhenSetAndAsked()
        {
            TreeController ctrl = NewCar();
            ModelType a = ctrl.Add("A", ctrl.Root);
            int changed = 0;
            ctrl.ModelChanged += (item, c) => changed++;

            Assert.True(ctrl.SetTypeAttribute(a, "color", "red"));
            Assert.Equal(1, changed);
            // Passing false stores the value without raising ModelChanged.
            Assert.True(ctrl.SetTypeAttribute(a, "color", "blue", false));
            // An empty name is refused and raises no event.
            Assert.False(ctrl.SetTypeAttribute(a, "", "green"));
            Assert.Equal(1, changed);
            Assert.Equal("blue", ctrl.GetTypeAttribute(a.Handle, "color"));
        }

        [Fact]
        public void SavedDocumentOpensAsTheSameTree()
        {
            TreeController ctrl = NewCar();
            ModelType body = ctrl.Add("Body", ctrl.Root);
            ModelType seat = ctrl.Add("Seat", body.Handle);
            ctrl.Add("Engine", ctrl.Root);
            ctrl.SetTypeAttribute(seat, "color", "red");
            // A GUID name keeps runs from sharing a file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tree");
            Assert.True(ctrl.SaveDocument(file));

            TreeController copy = new TreeController();
            int loaded = 0;
            copy.ModelLoaded += c => loaded++;
            Assert.True(copy.OpenDocument(file));
            // The file is deleted here so that the second open below exercises a missing file.
            File.Delete(file);

            Assert.Equal(1, loaded);
            Assert.Equal(Print(ctrl), Print(copy));
            // Handles survive the round trip because the file stores them.
            Assert.True(copy.GetType(seat.Handle).IsParent(body.Handle));
            // A failed open returns false and raises no ModelLoaded.
            Assert.False(copy.OpenDocument(file));
            Assert.Equal(1, loaded);
        }

        /// <summary>
        /// Logs +name on Begin and -name on End, and returns the given answer only at the node with
        /// the given type name.
        /// </summary>
        private class Recorder : ModelAction
        {
            public List<string> Log = new List<string>();
            private string _name;
            private EAction _answer;

            public Recorder(Controller ctrlr, string name, EAction answer)
                : base(ctrlr)
            {
                _name = name;
                _answer = answer;
            }

            protected override EAction Begin(uint handle)
            {
                Log.Add("+" + _controller.GetTypeName(handle));
                return _controller.GetTypeName(handle) == _name ? _answer : EAction.EActionContinue;
            }

            protected override EAction End(uint handle)
            {
                Log.Add("-" + _controller.GetTypeName(handle));
                return EAction.EActionContinue;
            }
        }

        [Fact]
        public void ApplyWalksBeginEndRejectsAndStops()
        {
            TreeController ctrl = NewCar();
            ctrl.Add("A1", ctrl.Add("A", ctrl.Root).Handle);
            ctrl.Add("B1", ctrl.Add("B", ctrl.Root).Handle);
            ctrl.Add("C", ctrl.Root);

            Recorder reject = new Recorder(ctrl, "A", EAction.EActionReject);
            reject.Apply(ctrl.Root);
            // Rejecting A skips its child A1 and its own End, and the walk goes on with B.
            Assert.Equal("+Car +A +B +B1 -B1 -B +C -C -Car", string.Join(" ", reject.Log));

            Recorder stop = new Recorder(ctrl, "B1", EAction.EActionStop);
            Assert.Equal(EAction.EActionStop, stop.Apply(ctrl.Root));
            // Stopping at B1 ends the walk at once: no End calls follow, C is never reached, and
            // Apply returns Stop.
            Assert.Equal("+Car +A +A1 -A1 -A +B +B1", string.Join(" ", stop.Log));
        }

        [Fact]
        public void CreateAttachesAndUpdatesAndIsParentLooksUpOnly()
        {
            TreeController ctrl = NewCar();
            ModelType body = ctrl.Add("Body", ctrl.Root);
            TreeItem seat = (TreeItem)ctrl.Add("Seat", body.Handle);

            // Create attaches the controller, and Update fills in Name.
            Assert.Same(ctrl, seat.Controller);
            Assert.Equal("Seat", seat.Name);
            // IsParent looks upward: Car is an ancestor of Seat, but Seat is not an ancestor of
            // Body.
            Assert.True(seat.IsParent(ctrl.Root));
            Assert.False(body.IsParent(seat.Handle));
        }

        [Fact]
        public void InserterMovesASubtreeKeepingItsShapeAndStopsAtARefusal()
        {
            TreeController ctrl = NewCar();
            ModelType frame = ctrl.Add("Frame", ctrl.Root);
            ModelType seat = ctrl.Add("Seat", ctrl.Root);
            ctrl.Add("Spring", ctrl.Add("Cushion", seat.Handle).Handle);
            ctrl.Add("Belt", seat.Handle);

            // Seat and its subtree move under Frame with handles and sibling order unchanged.
            Assert.Equal(EAction.EActionContinue, new TreeInserter(ctrl, frame.Handle).Apply(seat.Handle));
            string moved = "Car#1/  Frame#2/    Seat#3/      Cushion#4/        Spring#5/      Belt#6/";
            Assert.Equal(moved, Print(ctrl));

            // Node 99 doesn't exist, so the first InsertChild fails, Apply reports Stop and the
            // tree stays as it was.
            Assert.Equal(EAction.EActionStop, new TreeInserter(ctrl, 99).Apply(seat.Handle));
            Assert.Equal(moved, Print(ctrl));
        }
    }
}
