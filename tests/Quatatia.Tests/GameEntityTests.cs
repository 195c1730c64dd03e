/*
 * Checks the grid and entity layer with no running game: cell sets and their bounds, the cells an
 * entity occupies as it moves and flips, the entity manager's queries and bus messages, and the
 * input manager's modes. Small recording types write each callback they get into a string log, and
 * the assertions compare those logs whole and in order. One helper sets an entity's shape before
 * it adds any module, so the listeners hear only the changes made after that.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using Xunit;

namespace Quatatia.Tests
{
    public class GameEntityTests
    {
        /// <summary>
        /// Serves as the type name provider, a manager listener and a spatial listener at once,
        /// writing each callback into Log so a test can check both which callbacks came and in what
        /// order.
        /// </summary>
        public class TypeTag : ITemplateNameProviderModule, IGameEntityManagerListener, ISpatialStateListener
        {
            public TypeTag(string name) { TemplateName = name; }
            public string TemplateName { get; private set; }
            public List<string> Log = new List<string>();
            public void OnNewEntityManager(IEntityManager oldValue) { Log.Add("joined"); }
            public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells) { Log.Add("moved from " + old + " over " + oldOccupiedCells.Count()); }
            public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells) { Log.Add("flipped"); }
            public void OnDeformed(IEnumerable<Cell> oldOccupiedCells) { Log.Add("deformed"); }
        }

        /// <summary>
        /// Registers one entity type through the base constructor; the static field is created the
        /// first time Zoo is touched.
        /// </summary>
        public class Zoo : GameEntityType
        {
            public static readonly GameEntityType Animals = new Zoo("animals");
            private Zoo(string type) : base(type) { }
        }

        /// <summary>
        /// Records each lifecycle call it gets and treats only cells with X below 5 as hot, so
        /// Handles can be checked on both sides of that edge.
        /// </summary>
        public class Mode : InputMode
        {
            public List<string> Log = new List<string>();
            public override void Start() { Log.Add("start"); }
            public override void Confirm() { Log.Add("confirm"); }
            public override void Commit() { Log.Add("commit"); }
            public override void Cancel() { Log.Add("cancel"); }
            public override bool IsHotZone(Cell cell) { return cell.X < 5; }
            protected override void OnCurrentCellSet(Cell cell, bool changed) { Log.Add(cell + (changed ? " changed" : " same")); }
        }

        /// <summary>
        /// Sets the shape first, as a local rectangle from (0,0), and adds the modules after it, so
        /// Init raises nothing in a listener module.
        /// </summary>
        private static GameEntity Entity(string layer, int x, int y, int width, int height, params object[] modules)
        {
            var entity = new GameEntity { Renderer = new SpriteRenderModule { Layer = layer } };
            entity.Spatial.Init(x, y, new CellSet(0, 0, width, height));
            foreach (var each in modules)
            {
                entity.AddModule(each);
            }
            return entity;
        }

        [Fact]
        public void CellSetBoundsSpanAllCellsAndClosestIsNearestMember()
        {
            var set = new CellSet(2, 3, 2, 2);
            // Cells (2..3, 3..4) plus (6,1): the bounds run from X 2 to 6 and from Y 1 to 4, which
            // gives width 5, height 4 and 4+1 = 5 cells.
            set.Add(Cell.GetCell(6, 1));

            var bounds = set.Bounds;
            Assert.Equal(new[] { 2, 1, 5, 4 }, new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height });
            Assert.Equal(5, set.Count);
            // Of all the members, (6,1) is the nearest to (9,0).
            Assert.Equal(Cell.GetCell(6, 1), set.GetClosest(Cell.GetCell(9, 0)));
        }

        [Fact]
        public void ContactMeansSharingAnEdgeAndBorderDirectionPointsOutward()
        {
            var set = new CellSet(0, 0, 2, 2);

            // (2,1) shares an edge with (1,1), but (2,2) only meets (1,1) at a corner, so it
            // doesn't count.
            Assert.True(set.HasContactOrContains(Cell.GetCell(2, 1)));
            Assert.False(set.HasContactOrContains(Cell.GetCell(2, 2)));
            // Two edge neighbours on each of the four sides of a 2x2 block give 8; diagonal cells
            // are left out.
            Assert.Equal(8, set.GetBorderingCells().Count);
            Assert.Equal(Cell.GetCell(0, -1), set.GetNextCellInBorderDirection(Cell.GetCell(1, -1)));
            Assert.Null(set.GetNextCellInBorderDirection(Cell.GetCell(5, 5)));
        }

        [Fact]
        public void OccupiedCellsFollowMovesAndFlipsAndListenersHearOfThem()
        {
            var tag = new TypeTag("x");
            var entity = Entity("GameObject", 10, 20, 3, 1, tag);

            entity.Spatial.MoveTo(Cell.GetCell(4, 5));
            // A 3x1 shape with its origin at (4,5) covers X 4 to 6 on row 5.
            Assert.True(entity.Spatial.OccupiedCells.SequenceEqual(new[] { Cell.GetCell(4, 5), Cell.GetCell(5, 5), Cell.GetCell(6, 5) }));

            entity.Spatial.Flip();
            Assert.True(entity.Spatial.Flipped);
            // The flip turns the row into a column down from the same origin.
            Assert.True(entity.Spatial.OccupiedCells.SequenceEqual(new[] { Cell.GetCell(4, 5), Cell.GetCell(4, 6), Cell.GetCell(4, 7) }));
            // ToLocal takes the origin (4,5) off without undoing the flip: (4-4, 7-5) = (0,2).
            Assert.Equal(Cell.GetCell(0, 2), entity.Spatial.ToLocal(Cell.GetCell(4, 7)));

            // The move reports the old origin and the 3 cells it held before; nothing was logged
            // at Init, since the tag was added after it.
            Assert.Equal(new[] { "moved from (10,20) over 3", "flipped" }, tag.Log);
        }

        [Fact]
        public void EntityManagerAnswersQueriesAndPublishesChanges()
        {
            var bus = new MessageBus();
            var manager = new EntityManager(bus);
            var messages = new List<string>();
            bus.Subscribe<EntitiesAddedMessage>(m => messages.Add("added " + m.Entities.Count() + " " + m.Layer));
            // Handlers of a removal still see the entities in their manager.
            bus.Subscribe<EntitiesRemovedMessage>(m => messages.Add("removed " + m.Entities.Count(e => e.EntityManager == manager)));
            bus.Subscribe<EntityMovedMessage>(m => messages.Add("moved " + m.Entity.Spatial.Cell));

            var tag = new TypeTag("animals");
            var animal = Entity("GameObject", 0, 0, 2, 2, tag, new SpatialStatePublisherModule(bus));
            var ground = Entity("Ground", 0, 0, 2, 2, new GroundModule());
            // One call with one layer gives a single added message for both entities.
            manager.AddEntities(new[] { animal, ground }, "GameObject");

            Assert.Equal(new[] { animal }, manager.GetNonGroundEntitiesAt(Cell.GetCell(1, 1)));
            Assert.Same(ground, manager.GetGroundEntity(Cell.GetCell(0, 0)));
            // Arguments are evaluated left to right, so Zoo.Animals exists before the string
            // conversion runs, and the test expects that conversion to return the very same
            // instance.
            Assert.Same(Zoo.Animals, (GameEntityType)"animals");
            Assert.Equal(new[] { animal }, manager.GetEntitiesOfType(Zoo.Animals));
            Assert.Equal(new[] { ground }, manager.GetEntitiesOfRendererLayer("Ground"));

            animal.Spatial.MoveTo(3, 3);
            // The manager's cell index follows the move, so (1,1) no longer finds the animal.
            Assert.Empty(manager.GetNonGroundEntitiesAt(Cell.GetCell(1, 1)));

            manager.RemoveEntities(manager.GetEntities());
            // removing it again, as the game does when the server confirms a removal, changes nothing; nor does
            // removing an entity that is in no park
            animal.EntityManager.RemoveEntity(animal);
            var fresh = new GameEntity();
            // A new entity still has an EntityManager, and calling RemoveEntity on it must not
            // throw.
            fresh.EntityManager.RemoveEntity(fresh);
            Assert.Empty(manager.GetEntities());
            // The moved message comes from SpatialStatePublisherModule; the second removal and the
            // removal of the new entity add nothing.
            Assert.Equal(new[] { "added 2 GameObject", "moved (3,3)", "removed 2" }, messages);
            // The tag heard the join once, then the move from (0,0) with its 4 old cells; the
            // removal brings no further callback here.
            Assert.Equal(new[] { "joined", "moved from (0,0) over 4" }, tag.Log);
        }

        [Fact]
        public void InputManagerRunsOneModeOverTheDefaultOne()
        {
            var input = new InputManager();
            var park = new Mode();
            var placement = new Mode();
            int changes = 0;
            input.OnInputModeChanged += (sender, e) => changes++;
            // The handler is attached before the default is set, so the count of 2 shows that
            // setting the default raises no change.
            input.SetDefaultInputMode(park);

            input.StartInputMode(placement);
            Assert.False(input.IsDefaultInputMode());
            Assert.True(input.Handles(Cell.GetCell(4, 0)));
            Assert.False(input.Handles(Cell.GetCell(5, 0)));
            // The same cell twice: the first call reports it as changed, the second as the same.
            input.InjectCurrentCell(Cell.GetCell(1, 1));
            input.InjectCurrentCell(Cell.GetCell(1, 1));

            input.StopInputMode(InputModeStop.SMInputModeStopByOK);
            Assert.Same(park, input.GetCurrentInputMode());
            Assert.Equal(new[] { "start", "(1,1) changed", "(1,1) same", "confirm" }, placement.Log);
            // Starting the placement cancels the default mode, and stopping it with OK starts the
            // default again; setting the default logged no start of its own.
            Assert.Equal(new[] { "cancel", "start" }, park.Log);
            Assert.Equal(2, changes);
        }
    }
}
