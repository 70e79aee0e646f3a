/*
 * Pins down how the Helpers library behaves. For ExceptionHelper's guards the tests check which
 * exception each one throws and which boundary values pass. For MathHelper they cover exact
 * comparisons, clamping and range checks, also when called as extension methods. SerializeHelper
 * must round-trip objects as XML through files and streams and raise set exceptions for bad names
 * and bad content. TraceHelper is checked on how it filters by level and how its lines look.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Helpers;
using Xunit;

namespace SoundValley.Tests.Helpers
{
    public class ExceptionHelperTests
    {
        [Fact]
        public void GuardsThrowTheDocumentedTypesAndPassValidInput()
        {
            Assert.Throws<ArgumentNullException>(() => ExceptionHelper.ThrowIfNull(null, "obj"));
            // Assert.Throws matches the exact type, so each ArgumentException case here throws
            // that class itself and not a subclass.
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfEmptyArray(new int[0], "array"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfTrue(true, "value"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfFalse(false, "value"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfInitialized(true, "Class"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfNotInitialized(false, "Class"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfGreater_Int(6, 5, "value"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfGreater_Double(1.6, 1.5, "value"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfLess_Double(-0.1, 0, "value"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfTypeMismatch("text", typeof(Exception), "obj"));
            Assert.Throws<FileNotFoundException>(() => ExceptionHelper.ThrowIfFileNotExits(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));

            ExceptionHelper.ThrowIfNull(new object(), "obj");
            ExceptionHelper.ThrowIfEmptyArray(new[] { 1 }, "array");
            ExceptionHelper.ThrowIfTrue(false, "value");
            ExceptionHelper.ThrowIfFalse(true, "value");
            ExceptionHelper.ThrowIfInitialized(false, "Class");
            ExceptionHelper.ThrowIfNotInitialized(true, "Class");
            // The greater and less checks are strict: a value equal to its limit passes.
            ExceptionHelper.ThrowIfGreater_Int(5, 5, "value");
            ExceptionHelper.ThrowIfGreater_Double(1.5, 1.5, "value");
            ExceptionHelper.ThrowIfLess_Double(0, 0, "value");
            // NaN is not less than 0, so it passes ThrowIfLess_Double.
            ExceptionHelper.ThrowIfLess_Double(double.NaN, 0, "value");
            // ArgumentNullException passes a check against ArgumentException, so a subclass counts
            // as a match.
            ExceptionHelper.ThrowIfTypeMismatch(new ArgumentNullException(), typeof(ArgumentException), "obj");
        }

        [Fact]
        public void StringAndTypeGuardsTellNullFromEmptyAndBlank()
        {
            Assert.Throws<ArgumentNullException>(() => ExceptionHelper.ThrowIfStringIsNullOrEmpty(null, "value"));
            Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfStringIsNullOrEmpty("", "value"));
            // A single space is neither null nor empty, so it passes here; the OrEmptyOrBlank
            // variant below refuses whitespace.
            ExceptionHelper.ThrowIfStringIsNullOrEmpty(" ", "value");

            Assert.Throws<ArgumentNullException>(() => ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank(null, "value"));
            Assert.Contains("empty", Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank("", "value")).Message);
            Assert.Contains("blank", Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfStringIsNullOrEmptyOrBlank("\t\n ", "value")).Message);
            // A null object in the type check throws plain ArgumentException, not
            // ArgumentNullException, with NULL in its message.
            Assert.Contains("NULL", Assert.Throws<ArgumentException>(() => ExceptionHelper.ThrowIfTypeMismatch(null, typeof(object), "obj")).Message);
        }
    }

    public class MathHelperTests
    {
        [Fact]
        public void MathHelpersWorkAlsoAsExtensionMethods()
        {
            Assert.True(2.5.DoublesAreEqual(2.5));
            // Trim_Double clamps into 1 to 3, so 7 gives 3 and -7 gives 1.
            Assert.Equal(3.0, 7.0.Trim_Double(1, 3));
            Assert.Equal(1.0, (-7.0).Trim_Double(1, 3));

            int min = 5, max = 1;
            // With min 5 and max 1, the call swaps them through ref and returns true; on the now
            // ordered pair it returns false.
            Assert.True(MathHelper.NormalizeMinMax_Int(ref min, ref max));
            Assert.Equal(new[] { 1, 5 }, new[] { min, max });
            Assert.False(MathHelper.NormalizeMinMax_Int(ref min, ref max));
            Assert.True(MathHelper.ValueIsBetween_Double(3, 1, 5));
            Assert.True(MathHelper.ValueIsEven_Int(-4));
            Assert.False(MathHelper.ValueIsEven_Int(-3));

            for (int i = 0; i < 20; i++)
            {
                Assert.InRange(MathHelper.GetRandomNext_Int(3), 0, 2);
                Assert.InRange(MathHelper.GetRandomNext_Double(), 0.0, 0.999999999);
            }
        }

        [Fact]
        public void EqualityIsExactAndNaNIsNeverEqual()
        {
            // Comparison is exact, with no tolerance: 0.1 + 0.2 differs from 0.3, 1e-300 is not
            // zero, and NaN is unequal even to itself.
            Assert.False(MathHelper.DoublesAreEqual(0.1 + 0.2, 0.3));
            Assert.False(MathHelper.DoubleEqualsZero(1e-300));
            Assert.False(MathHelper.DoublesAreEqual(double.NaN, double.NaN));
        }

        [Fact]
        public void ReversedBoundsAreOrderedForBetweenButNotForTrim()
        {
            double min = 5, max = 1;
            // The reversed bounds 5 and 1 are ordered to 1 to 5, with the low end included and the
            // high end excluded: 1 is inside, while 5 and 0.5 are not.
            Assert.True(MathHelper.ValueIsBetween_Double(1, min, max));
            Assert.False(MathHelper.ValueIsBetween_Double(5, min, max));
            Assert.False(MathHelper.ValueIsBetween_Double(0.5, min, max));
            Assert.Equal(new[] { 5.0, 1.0 }, new[] { min, max });
            // Trim_Double uses the reversed bounds as given: 0 comes back as min 5 and 9 as max 1.
            Assert.Equal(5.0, MathHelper.Trim_Double(0, 5, 1));
            Assert.Equal(1.0, MathHelper.Trim_Double(9, 5, 1));
        }
    }

    public class SerializeHelperTests : IDisposable
    {
        public class Sample
        {
            public string Name { get; set; }
            public List<int> Values { get; set; }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own file name, and
        /// Dispose removes the file; File.Delete does nothing when the file was never written.
        /// </summary>
        private readonly string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose()
        {
            File.Delete(fileName);
        }

        [Fact]
        public void ObjectRoundTripsThroughFileAndStream()
        {
            SerializeHelper.SerializeToXMLFile(new Sample { Name = "rain", Values = new List<int> { 1, 2 } }, fileName);
            Sample fromFile = SerializeHelper.DeserializeFromXMLFile<Sample>(fileName);
            Assert.Equal("rain", fromFile.Name);
            Assert.Equal(new[] { 1, 2 }, fromFile.Values);

            var stream = new MemoryStream();
            SerializeHelper.SerializeToXMLStream(new Sample { Name = "wind" }, stream);
            // The stream is left at the end of the written XML, so it is rewound before reading.
            stream.Position = 0;
            Assert.Equal("wind", SerializeHelper.DeserializeFromXMLStream<Sample>(stream).Name);
        }

        [Fact]
        public void BadNamesAndBadContentRaiseTheDocumentedErrors()
        {
            // No file has been written yet in this instance, so reading throws
            // FileNotFoundException; blank names give ArgumentException on both read and write.
            Assert.Throws<FileNotFoundException>(() => SerializeHelper.DeserializeFromXMLFile<Sample>(fileName));
            Assert.Throws<ArgumentException>(() => SerializeHelper.DeserializeFromXMLFile<Sample>("  "));
            Assert.Throws<ArgumentException>(() => SerializeHelper.SerializeToXMLFile(new Sample(), " "));
            // A folder that does not exist gives InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => SerializeHelper.SerializeToXMLFile(new Sample(), Path.Combine(fileName, "a.xml")));

            File.WriteAllText(fileName, "<Sample><Name>");
            Assert.Throws<InvalidOperationException>(() => SerializeHelper.DeserializeFromXMLFile<Sample>(fileName));
            // A well-formed document whose DTD declares an entity is refused with the same
            // exception as truncated XML.
            File.WriteAllText(fileName, "<!DOCTYPE Sample [<!ENTITY e \"x\">]><Sample><Name>&e;</Name></Sample>");
            Assert.Throws<InvalidOperationException>(() => SerializeHelper.DeserializeFromXMLFile<Sample>(fileName));
        }
    }

    public class TraceHelperTests
    {
        [Fact]
        public void MessagesWithinTheLevelAreWrittenWithTimestampAndCategory()
        {
            var output = new StringBuilder();
            var listener = new TextWriterTraceListener(new StringWriter(output));
            // The old level is kept here so that finally can restore it and remove the listener,
            // leaving the shared trace state as it was.
            TraceHelper.LogDetalizationLevels oldLevel = TraceHelper.LogDetalizationLevel;
            Trace.Listeners.Add(listener);
            try
            {
                // At level Warning, Error and Warning messages are written while Info and Verbose
                // ones are not; a message at level Off is written too, as fifth shows.
                TraceHelper.LogDetalizationLevel = TraceHelper.LogDetalizationLevels.Warning;
                TraceHelper.WriteLine("first", TraceHelper.LogDetalizationLevels.Error);
                TraceHelper.WriteLine("hidden", TraceHelper.LogDetalizationLevels.Info);
                TraceHelper.WriteLine("second", "details", TraceHelper.LogDetalizationLevels.Warning);
                TraceHelper.WriteLineIf(false, "skipped", TraceHelper.LogDetalizationLevels.Error);
                TraceHelper.WriteLineIf(true, "third", TraceHelper.LogDetalizationLevels.Warning);
                TraceHelper.WriteIf(true, "fourth", TraceHelper.LogDetalizationLevels.Verbose);
                TraceHelper.Write("fifth", TraceHelper.LogDetalizationLevels.Off);
                // Flushes the listener so that all output has reached the StringBuilder before it
                // is read.
                listener.Flush();
            }
            finally
            {
                TraceHelper.LogDetalizationLevel = oldLevel;
                Trace.Listeners.Remove(listener);
            }

            string text = output.ToString();
            // Each line starts with the level name and a bracketed timestamp to the millisecond,
            // followed by the message.
            Assert.Matches(@"^Error: \[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\] first", text);
            // The written messages appear in call order, each after a closing bracket, with
            // details, the second argument of WriteLine, after second and with fifth last.
            Assert.Matches("first[^]]*] second[^]]*] details[^]]*] third[^]]*] fifth$", text.TrimEnd());
            Assert.DoesNotMatch("hidden|skipped|fourth", text);
        }
    }
}
