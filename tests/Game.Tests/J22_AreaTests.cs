/*
 * Checks area streaming: TriggerSetActiveAreas zones and direct calls on AreaObjectsManager switch
 * named area roots on and off, while the children of an incoming area are switched on over several
 * frames. Area builds a root with named children, and AreaTrigger puts a trigger at x = 5 that
 * names, by root name, the areas to switch to. Each test adds the manager before anything
 * triggers. SlowToEnable blocks its thread when switched on, so each such object costs a known
 * time, and CountsEnables records how often its object is switched on. The tests step frames and
 * assert on activeSelf and on the rigidbodies' isKinematic as streaming goes on.
 */
using System.Collections.Generic;
using System.Threading;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J22_AreaTests : EngineTest
    {
        /// <summary>An object that takes the given time to switch on, as a big prefab does.</summary>
        public sealed class SlowToEnable : MonoBehaviour
        {
            /// <summary>
            /// Set to 3 in these tests, so each slow object is meant to overrun a single frame's
            /// streaming budget on its own.
            /// </summary>
            public int milliseconds;

            void OnEnable()
            {
                // The sleep runs on the thread that switches the object on, so whatever enables it
                // pays the whole delay inside that frame.
                Thread.Sleep(milliseconds);
            }
        }

        /// <summary>Counts the times its object is switched on.</summary>
        public sealed class CountsEnables : MonoBehaviour
        {
            public int enables;

            void OnEnable()
            {
                // One count per OnEnable, so a target that is switched on once per render gives
                // one count per rendered frame.
                enables++;
            }
        }

        /// <summary>
        /// The children are created while the root is still active and the root's state is set
        /// last, so the children keep activeSelf true even in an area that starts off.
        /// </summary>
        static GameObject Area(string name, bool active, params string[] children)
        {
            var area = new GameObject(name);
            foreach (var child in children)
            {
                Scene.Object(child, area.transform);
            }
            area.SetActive(active);
            return area;
        }

        static TriggerSetActiveAreas AreaTrigger(GameObject belongsTo, bool instant, params string[] areas)
        {
            var trigger = InteractionScene.Zone<TriggerSetActiveAreas>("Area trigger", new Vector3(5f, 1f, 0f), new Vector3(2f, 2f, 2f));
            trigger.stringActiveAreas = new List<string>(areas);
            trigger.belongsToArea = belongsTo;
            trigger.Set("instant", instant);
            trigger.gameObject.SetActive(true);
            return trigger;
        }

        [Fact]
        public void EnteringAnAreaTriggerStreamsTheNextAreaInAndTheOldOneOut()
        {
            var hall = Area("Area Hall", true, "Table", "Chair");
            var cellar = Area("Area Cellar", false, "Shelf", "Barrel");
            // A rigidbody in the incoming area, with gravity off so that it stays put; the tests
            // expect it to stay kinematic while its area streams in and to be free again once
            // streaming ends.
            var crate = Scene.Object("Crate", cellar.transform).AddComponent<Rigidbody>();
            crate.useGravity = false;
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            Scene.Add<AreaObjectsManager>("AreaObjectsManager");
            AreaTrigger(hall, false, "Area Cellar");
            Driver.Step(2);

            InteractionScene.MoveTo(player, new Vector3(5f, 0.5f, 0f));

            // The cellar's root switches on within the move itself and the manager records which
            // trigger caused it; the children and the crate are checked only after five more
            // steps.
            Assert.True(cellar.activeSelf);
            Assert.Equal("Area trigger", AreaObjectsManager.Instance.LastActivatedAreaTriggerName);
            Driver.Step(5);
            Assert.True(cellar.transform.Find("Shelf").gameObject.activeSelf);
            Assert.True(cellar.transform.Find("Barrel").gameObject.activeSelf);
            Assert.False(crate.isKinematic);
            // The hall, which the trigger belongs to, is switched off because the trigger's list
            // leaves it out.
            Assert.False(hall.activeSelf);
            // The old area keeps its children switched on for the next time it streams in.
            Assert.True(hall.transform.Find("Table").gameObject.activeSelf);
        }

        [Fact]
        public void StreamingKeepsToTheFrameBudgetUnlessTheTriggerIsInstant()
        {
            var hall = Area("Area Hall", true, "Table");
            var cellar = Area("Area Cellar", false);
            // A heavy object is not switched itself: its children stream one by one.
            var shelf = Scene.Object("Shelf", cellar.transform);
            // Because of HeavyStreamedObject the shelf is on from the first frame while its books
            // come on gradually.
            shelf.AddComponent<HeavyStreamedObject>();
            var books = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                var book = Scene.Object("Book" + i, shelf.transform);
                book.AddComponent<SlowToEnable>().milliseconds = 3;
                books.Add(book);
            }
            var crate = Scene.Object("Crate", cellar.transform).AddComponent<Rigidbody>();
            crate.useGravity = false;
            InteractionScene.PlainPlayer(Vector3.zero);
            var manager = Scene.Add<AreaObjectsManager>("AreaObjectsManager");
            var trigger = AreaTrigger(hall, false, "Area Cellar");
            Driver.Step(2);

            // InvokeArea starts the change without the player entering the zone.
            trigger.InvokeArea();

            // 1 ms a frame: a slow book takes a frame of its own; the crate stays frozen meanwhile.
            for (int frame = 1; frame <= 3; frame++)
            {
                Driver.Step();
                Assert.True(shelf.activeSelf);
                // After frame n at most n books are on, so no frame switches on more than one slow
                // book.
                Assert.InRange(books.FindAll(b => b.activeSelf).Count, 0, frame);
                Assert.True(crate.isKinematic);
            }
            Driver.Step(3);
            Assert.True(books.TrueForAll(b => b.activeSelf));
            Assert.False(crate.isKinematic);

            // The old area goes off only after the incoming one has finished, five further steps
            // here.
            Driver.Step(5);
            Assert.False(hall.activeSelf);

            // An instant trigger does the whole change within the call.
            trigger.stringActiveAreas = new List<string> { "Area Hall" };
            trigger.Set("instant", true);
            // With instant set, Trigger does the switch back to the hall synchronously, which is
            // why the asserts follow without a step.
            trigger.Trigger();
            Assert.True(hall.activeSelf);
            Assert.True(hall.transform.Find("Table").gameObject.activeSelf);
            Assert.False(cellar.activeSelf);
        }

        // A camera's EnableOnlyWhenRendering switches its targets on for each of its renders and off after it.
        [Fact]
        public void ACameraSwitchesItsTargetsOnOnlyWhileItRenders()
        {
            var model = Scene.Object("Item Model");
            model.SetActive(false);
            var switches = model.AddComponent<CountsEnables>();
            var light = Scene.Add<Light>("Item Light");
            // EnableOnlyWhenRendering sits on the camera object, and its two lists name one
            // GameObject and one component to switch.
            var camera = Scene.Add<EnableOnlyWhenRendering>("InventoryCamera");
            camera.targetGameObjects.Add(model);
            camera.targetComponents.Add(light);

            Driver.Step(5);

            // Five steps give five renders and so five enables, while between renders both targets
            // are left off.
            Assert.Equal(5, switches.enables);
            Assert.False(model.activeSelf);
            Assert.False(light.enabled);
        }

        [Fact]
        public void AnAreaAskedBackBeforeItHasStreamedOutEndsSwitchedOn()
        {
            var hall = Area("Area Hall", true, "Table", "Chair");
            var cellar = Area("Area Cellar", false, "Shelf");
            Scene.Add<AreaObjectsManager>("AreaObjectsManager");
            Driver.Step(2);

            // Both calls fall in the same frame: the cellar is asked for and then the hall is
            // asked back before anything has streamed out; ten steps later only the hall is on.
            AreaObjectsManager.Instance.SetActiveAreas(new[] { cellar });
            AreaObjectsManager.Instance.SetActiveAreas(new[] { hall });
            Driver.Step(10);

            Assert.True(hall.activeSelf);
            Assert.False(cellar.activeSelf);
        }

        [Fact]
        public void AnInstantChangeWhileAnAreaStreamsInEndsWithTheAreasItNames()
        {
            var hall = Area("Area Hall", true, "Table");
            var cellar = Area("Area Cellar", false);
            for (int i = 0; i < 3; i++)
            {
                Scene.Object("Book" + i, cellar.transform).AddComponent<SlowToEnable>().milliseconds = 3;
            }
            InteractionScene.PlainPlayer(Vector3.zero);
            Scene.Add<AreaObjectsManager>("AreaObjectsManager");
            var trigger = AreaTrigger(hall, false, "Area Cellar");
            Driver.Step(2);

            // One frame after streaming starts, the cellar is only part way in when the instant
            // trigger switches back to the hall.
            trigger.InvokeArea();
            Driver.Step();
            trigger.stringActiveAreas = new List<string> { "Area Hall" };
            trigger.Set("instant", true);
            trigger.Trigger();
            Driver.Step(5);

            Assert.True(hall.activeSelf);
            Assert.False(cellar.activeSelf);
            // Scanning the driver's log makes an exception thrown by the interrupted streaming
            // fail the test even if the final state is right.
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }
    }
}
