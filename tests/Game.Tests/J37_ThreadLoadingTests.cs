using System.Linq;
using System.Threading;
using PRIBEVAN;
using StandIn;
using Xunit;

namespace Game.Tests
{
    public class J37_ThreadLoadingTests : EngineTest
    {
        // Runs frames until a log line holds the text (the worker thread logs it), then lets the worker end.
        static string[] RunUntilLogged(string text)
        {
            for (int i = 0; i < 500 && !Driver.Log.Any(l => l.Contains(text)); i++)
            {
                Driver.Step();
                Thread.Sleep(2);
            }
            Thread.Sleep(20);
            Driver.Step(2);
            return Driver.Log.ToArray();
        }

        // Job: DoIt reads the serialised subtitle collections from Resources, deserialises them on a worker
        // thread and hands them back: the count and every line of both collections are shown.
        [Fact]
        public void DoItDeserialisesTheSubtitleCollectionsOnAWorkerThread()
        {
            var loader = Scene.Add<ActionThreadScriptExample>("Loader");
            Driver.Step();
            loader.DoIt();
            var log = RunUntilLogged("Text: Third sample line.");
            Assert.Contains("Deserialised Localisaion Text length is: 2 Tasty Spam Ensues...", log);
            var lines = log.Where(l => l.StartsWith("Collection Id:")).ToArray();
            Assert.Equal(3, lines.Length);
            Assert.EndsWith("Text: First sample line. - Wait: 3 - Audio: ", lines[0]);
            Assert.EndsWith("Text: Second sample line. - Wait: 3 - Audio: ", lines[1]);
            Assert.DoesNotContain(log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
        }

        // An empty text stops before any thread starts; an unreadable one is reported as failed.
        [Fact]
        public void EmptyTextStopsAndUnreadableTextFails()
        {
            var loader = Scene.Add<ActionThreadScriptExample>("Loader");
            Driver.Step();
            loader.StartCoroutine("DeserialiseSubtitlesAsync", "");
            Driver.Step();
            Assert.Contains("Error: Could not deserialise string, it was null", Driver.Log);

            loader.StartCoroutine("DeserialiseSubtitlesAsync", "[{ \"collectionName\": ");
            var log = RunUntilLogged("Failed to Deserialise");
            Assert.Contains("Deserialised Localisaion Text Failed to Deserialise", log);
            Assert.Contains(log, l => l.StartsWith("Error: Can we use debug outside the main thread"));
            Assert.DoesNotContain(log, l => l.StartsWith("Collection Id:"));
        }

        // The seeded generator repeats its sequence from the same seed (seed 0 gives 7 for PosInt(9) and 6 for
        // RangeInt(5, 10)), and a saved state resumes exactly; RNG repeats from its fixed seed.
        [Fact]
        public void SeededGeneratorsRepeatTheirSequence()
        {
            Assert.Equal(7, new SeededRandomNumberGenerator().PosInt(9));
            Assert.Equal(6, new SeededRandomNumberGenerator().RangeInt(5, 10));

            var generator = new SeededRandomNumberGenerator(42);
            generator.PosInt(100);
            var state = generator.GetState();
            var next = new[] { generator.PosInt(100), generator.PosInt(100) };
            generator.SetState(state);
            Assert.Equal(next, new[] { generator.PosInt(100), generator.PosInt(100) });
            generator.ResetState();
            var first = generator.PosInt(100);
            Assert.Equal(first, new SeededRandomNumberGenerator(42).PosInt(100));

            var a = new RNG();
            var b = new RNG();
            Assert.Equal(Enumerable.Range(0, 5).Select(_ => a.Range(0, 10)), Enumerable.Range(0, 5).Select(_ => b.Range(0, 10)));
        }
    }
}
