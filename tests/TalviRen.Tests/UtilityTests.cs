/*
 * Exercises shared helpers with xUnit facts: culture-independent number text, hex and
 * backslash-escape codecs, string and math helpers, path creation, rolling and simple log files,
 * NLog setup, a scheduler, a blocking queue, countdowns, per-thread change tracking,
 * notifications, call tracing, platform probes, a single-instance guard, dark-file lookup, config
 * writing and error-code texts. Each fact stands alone. Disk work goes to GUID-named paths that
 * are deleted at the end. Process-wide state such as culture, notification subscribers, NLog
 * configuration and the user's focus config is restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TalviRen.Hardware.Seldelio;
using TalviRen.Maths;
using TalviRen.Seldelio;
using Xunit;

namespace TalviRen.Tests
{
    public class TextAndNumberTests
    {
        [Fact]
        public void FormatsAndParsesIndependentlyOfCulture()
        {
            // Culture is per-thread and outlives this test on a reused thread, so it is saved here
            // and restored in finally even when an assertion throws.
            var saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                // German culture uses a comma as decimal separator, so passing under de-DE shows
                // the parse and format helpers ignore the current culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(-46.5, StringUtil.ParseDoubleStrict("-46.5"));
                Assert.Equal("1234.5", 1234.5.ToStringInvariant());
                Assert.Equal("3.14", Math.PI.ToStringInvariant("0.00"));
                // Strict parsing rejects the whole string instead of reading a numeric prefix such
                // as 1 or 1,5.
                Assert.Throws<FormatException>(() => StringUtil.ParseDoubleStrict("1,5x"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void HexAndPythonicEscapesRoundTrip()
        {
            // Leading, trailing and mixed space or tab separators are skipped, so this input
            // yields exactly three bytes.
            var bytes = StringUtil.HexStringToBytes(" 7E 2A\t0A ");
            Assert.Equal(new byte[] { 0x7E, 0x2A, 0x0A }, bytes);
            Assert.Equal("7E 2A 0A", StringUtil.ToHexString(bytes));
            // The start and count overload clamps the count to what remains: starting at 1 with 99
            // requested returns the last two bytes instead of throwing.
            Assert.Equal("2A 0A", StringUtil.ToHexString(bytes, 1, 99));
            Assert.Throws<FormatException>(() => StringUtil.HexStringToBytes("7E ZZ"));

            // A non-printable byte becomes \x02, a backslash is doubled and a newline becomes \n,
            // while T passes through; decoding returns the original four bytes.
            var escaped = StringUtil.ToPythonicEscapedString(new byte[] { 0x02, (byte)'T', (byte)'\\', (byte)'\n' });
            Assert.Equal(@"\x02T\\\n", escaped);
            Assert.Equal(new byte[] { 0x02, (byte)'T', (byte)'\\', (byte)'\n' }, StringUtil.PythonicEscapedStringToBytes(escaped));
            // An unknown escape like \q is kept as both characters, but a dangling backslash or \x
            // followed by non-hex digits throws ArgumentException.
            Assert.Equal(new byte[] { (byte)'\\', (byte)'q' }, StringUtil.PythonicEscapedStringToBytes(@"\q"));
            Assert.Throws<ArgumentException>(() => StringUtil.PythonicEscapedStringToBytes(@"ab\"));
            Assert.Throws<ArgumentException>(() => StringUtil.PythonicEscapedStringToBytes(@"\xZZ"));
        }

        [Fact]
        public void BinaryNaturalSortPluralsAndAges()
        {
            // Five padded to six digits is 000101, and groups of four are counted from the low
            // end, giving "00 0101 " with a trailing space; zero width and group give the bare
            // "101".
            Assert.Equal("00 0101 ", StringUtil.ToBinaryString(5, 6, 4));
            Assert.Equal("101", StringUtil.ToBinaryString(5, 0, 0));
            // Digit runs compare by value, so a9 sorts before a10 although '9' is greater than
            // '1'.
            Assert.True(StringUtil.NaturalNumericCompare("a9", "a10") < 0);
            // Minus one takes the singular form, the same as one.
            Assert.Equal("day", StringUtil.Pluralize(-1, "day", "days"));
            Assert.Equal("1.5 hours ago", StringUtil.TimeSpanToFriendlyString(TimeSpan.FromMinutes(90), 1, 1, 0));
            // A negative span gives an empty string instead of a future-tense phrase.
            Assert.Equal("", StringUtil.TimeSpanToFriendlyString(TimeSpan.FromSeconds(-5), 1, 1, 10));
            Assert.Equal("{1: a, 2: b}", StringUtil.DictionaryToPythonicString(new Dictionary<int, string> { { 1, "a" }, { 2, "b" } }));
        }

        [Fact]
        public void StringExtensionsSliceRepeatAndFormat()
        {
            // Negative bounds count from the end (-3 gives "def", 1 to -1 gives "bcde"), an end
            // before the start gives "", and out-of-range bounds are clamped instead of throwing.
            Assert.Equal("def", "abcdef".Slice(-3));
            Assert.Equal("", "abcdef".Slice(4, 2));
            Assert.Equal("bcde", "abcdef".Slice(1, -1));
            Assert.Equal("abcdef", "abcdef".Slice(-99, 99));
            Assert.Equal("ababab", "ab".Repeat(3));
            // A negative count returns an empty string instead of throwing.
            Assert.Equal("", "ab".Repeat(-1));
            Assert.Equal("x=1.5", "x={0}".FormatInvariant(1.5));
        }

        [Fact]
        public void MathUtilConvertsAndWraps()
        {
            // The third argument is the number of decimal places compared. It absorbs
            // floating-point rounding in the radian conversions.
            Assert.Equal(Math.PI, MathUtil.DegsToRads(180), 12);
            Assert.Equal(1.0, MathUtil.RadsToDegs(MathUtil.ArcsecToRads(3600)), 12);
            Assert.Equal(MathUtil.DegsToRads(0.5), MathUtil.ArcminToRads(30), 12);
            // Rerange wraps by whole spans: -20 + 360 = 340, and 190 - 360 = -170 for the range
            // -180 to 180.
            Assert.Equal(340.0, (-20.0).Rerange(0, 360), 9);
            Assert.Equal(-170.0, MathUtil.Rerange(190.0, -180, 180), 9);
            // Rounding to the nearest integer gives 360. It is not wrapped into any range.
            Assert.Equal(360, 359.6.RoundInt());
            Assert.Equal(90.0, 95.0.Clamp(0, 90));
            Assert.Equal(0.0, (-1.0).Clamp(0, 90));
        }

        [Fact]
        public void PathHelpersCombineAndCreate()
        {
            // A GUID-named folder keeps repeated or parallel runs from colliding.
            var root = Path.Combine(Path.GetTempPath(), "talviren-path-" + Guid.NewGuid().ToString("N"));
            var file = PathUtil.CombinePaths(root, "a", "b", "c.txt");
            Assert.Equal(Path.Combine(Path.Combine(Path.Combine(root, "a"), "b"), "c.txt"), file);
            // Every missing ancestor of the file is created (root, a and b), but not the file
            // itself.
            PathUtil.EnsureDirectoryExistsForFile(file);
            Assert.True(Directory.Exists(Path.Combine(root, "a", "b")));
            // A bare file name has no directory part, and this call must return without throwing.
            PathUtil.EnsureDirectoryExistsForFile("c.txt");
            // The slash is replaced by the given string, or dropped entirely when the replacement
            // is empty.
            Assert.Equal("a_b", PathUtil.CreateValidFilename("a/b", "_"));
            Assert.Equal("ab", StringUtil.ToSafeFilenameString("a/b", ""));
            Directory.Delete(root, true);
        }
    }

    public class LoggingTests
    {
        [Fact]
        public void RollingFileWriterArchivesWhenFull()
        {
            var dir = Path.Combine(Path.GetTempPath(), "talviren-roll-" + Guid.NewGuid().ToString("N"));
            var path = Path.Combine(dir, "log.txt");
            using (var writer = new RollingFileWriter(path))
            {
                // With a 10-byte limit each earlier line already exceeds it, so every later write
                // first rotates the files, and only two archives are kept.
                writer.MaxFileSizeBytes = 10;
                writer.MaxNumArchivedFiles = 2;
                writer.WriteLine("first line {0}", 1);
                writer.WriteLine("second line");
                writer.WriteLine("third line");
                // Write adds no newline, which the check on log.txt relies on.
                writer.Write("{0}", "tail");
            }
            // Trace: the second write moves the first line to log_01. The third write shifts it to
            // log_02 and the second line to log_01. The tail write pushes the first line out,
            // leaving third, second and tail.
            Assert.Equal("third line" + Environment.NewLine, File.ReadAllText(Path.Combine(dir, "log_01.txt")));
            Assert.Equal("second line" + Environment.NewLine, File.ReadAllText(Path.Combine(dir, "log_02.txt")));
            Assert.Equal("tail", File.ReadAllText(path));
            Assert.False(File.Exists(Path.Combine(dir, "log_03.txt")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SimpleLoggerWritesOnlyWhileEnabled()
        {
            var path = Path.Combine(Path.GetTempPath(), "talviren-simple-" + Guid.NewGuid().ToString("N") + ".txt");
            // The checker closes over this local, so flipping it changes what the logger sees on
            // its next write.
            var enabled = true;
            var logger = new SimpleLogger(path);
            logger.SetLogEnabledChecker(() => enabled);
            logger.Write("value {0}", 42);
            enabled = false;
            logger.Write("hidden");
            // The file holds a session header plus the one enabled write. The write made while the
            // checker returned false adds nothing.
            var lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("LT: STARTING NEW LOG SESSION", lines[0]);
            Assert.EndsWith("LT: value 42", lines[1]);
            File.Delete(path);
        }

        [Fact]
        public void LogUtilWritesTheLogFileUnderTheHomeDirectory()
        {
            var name = "talviren-test-" + Guid.NewGuid().ToString("N") + ".log";
            // The expected location is Paths.ZenbeTroHomeDir joined with the bare name given to
            // SetupFileLogging.
            var path = PathUtil.CombinePaths(Paths.ZenbeTroHomeDir, name);
            LogUtil.SetupConsoleLogging();
            LogUtil.SetupFileLogging(name);
            NLog.LogManager.GetLogger("test").Info("hello from the test");
            // Flush pushes buffered NLog output to disk before the file is read.
            NLog.LogManager.Flush();
            Assert.Contains("hello from the test", File.ReadAllText(path));
            // Clearing the process-wide NLog configuration keeps later tests from logging into
            // this file.
            NLog.LogManager.Configuration = null;
            File.Delete(path);
        }
    }

    public class SchedulingAndThreadingTests
    {
        [Fact]
        public void RoundRobinSchedulerTakesTurns()
        {
            var scheduler = new RoundRobinScheduler<string>();
            scheduler.AddTask("a", 1);
            scheduler.AddTask("b", 1);
            scheduler.AddSingleShotTask("once");
            // The two repeating tasks alternate in insertion order, and the single-shot task is
            // served once in its turn and then dropped, giving a, b, once, a, b, a.
            var order = Enumerable.Range(0, 6).Select(i => scheduler.GetNextTask()).ToArray();
            Assert.Equal(new[] { "a", "b", "once", "a", "b", "a" }, order);

            var timed = new RoundRobinScheduler<string>();
            // A timed task is due at once, then not again until its interval passes. GetNextTask
            // returns null when nothing is due.
            timed.AddTimedTask("t", 60000);
            Assert.Equal("t", timed.GetNextTask());
            Assert.Null(timed.GetNextTask());
        }

        [Fact]
        public void ThreadSafeQueueHandsItemsAcrossThreads()
        {
            var queue = new ThreadSafeQueue<string>();
            // Dequeue returns null when nothing arrives within its timeout. The 5000 timeouts
            // below leave ample room for the producer's 50 ms sleep.
            Assert.Null(queue.Dequeue(10));
            var producer = new Thread(() => { Thread.Sleep(50); queue.Enqueue("x"); queue.Enqueue("y"); });
            producer.Start();
            // Items come out in the order they were enqueued.
            Assert.Equal("x", queue.Dequeue(5000));
            Assert.Equal("y", queue.Dequeue(5000));
            Assert.Null(queue.Dequeue(10));
            producer.Join();
        }

        [Fact]
        public void CountdownExpiresAndReportsTheSmallestWait()
        {
            Assert.True(Countdown.AlreadyExpired.Expired);
            var longOne = Countdown.Seconds(100);
            var shortOne = Countdown.Milliseconds(500);
            Assert.False(longOne.Expired);
            // The smallest wait comes from the 500 ms countdown, which may already have ticked
            // down. The range 1 to 501 allows for that and for rounding.
            int wait = Countdown.SmallestMillisecondsRemaining(longOne, shortOne);
            Assert.InRange(wait, 1, 501);
            // An expired countdown yields a wait of 0 and SecondsRemaining of 0.0, even though
            // TimeRemaining itself is negative.
            Assert.Equal(0, Countdown.SmallestMillisecondsRemaining(Countdown.AlreadyExpired));
            Assert.True(Countdown.AlreadyExpired.TimeRemaining < TimeSpan.Zero);
            Assert.Equal(0.0, Countdown.AlreadyExpired.SecondsRemaining);
        }

        [Fact]
        public void ChangeMonitorReportsEachChangeOncePerThread()
        {
            var monitor = new ChangeMonitor();
            // A fresh monitor reports true once to each thread, then false on that thread until
            // Update. The second thread therefore still sees true.
            Assert.True(monitor.HasChanged);
            Assert.False(monitor.HasChanged);
            bool otherThreadSaw = false;
            var thread = new Thread(() => otherThreadSaw = monitor.HasChanged);
            thread.Start();
            thread.Join();
            Assert.True(otherThreadSaw);
            // Update records a new change, so this thread's next read is true again.
            monitor.Update();
            Assert.True(monitor.HasChanged);
        }

        [Fact]
        public void NotificationPostsToSubscribers()
        {
            var received = new List<Notification>();
            Action<Notification> handler = n => received.Add(n);
            // NotificationPosted is static and process-wide, so the handler is removed in finally
            // to keep it from seeing later tests' notifications.
            Notification.NotificationPosted += handler;
            try
            {
                Notification.Warning("careful", "details");
                Notification.Error("failed", "more", new InvalidOperationException("boom"));
            }
            finally
            {
                Notification.NotificationPosted -= handler;
            }
            // The list is read right after posting with no wait, so delivery to subscribers
            // happens before the post returns.
            Assert.Equal(NotificationLevel.Warning, received[0].Level);
            Assert.Equal("careful", received[0].Message);
            Assert.Equal(NotificationLevel.Error, received[1].Level);
            // For an error, Details contains an "Error details:" section that includes the
            // exception message.
            Assert.Contains("Error details:", received[1].Details);
            Assert.Contains("boom", received[1].Details);
        }

        public interface ICalculator
        {
            int Add(int a, int b);
            void Fail();
        }

        class Calculator : ICalculator
        {
            public int Add(int a, int b) { return a + b; }
            public void Fail() { throw new InvalidOperationException("nope"); }
        }

        [Fact]
        public void TraceWrapperForwardsCallsAndExceptions()
        {
            // The wrapper returns results unchanged and lets the inner exception surface with its
            // own type.
            var wrapped = TraceWrapper.Wrap<ICalculator>(new Calculator());
            Assert.Equal(5, wrapped.Add(2, 3));
            Assert.Throws<InvalidOperationException>(() => wrapped.Fail());
        }
    }

    public class PlatformTests
    {
        [Fact]
        public void PlatformIsNotWindowsHere()
        {
            // These assertions hold only on a non-Windows, non-Mac, non-virtual host, where
            // SystemModelInfo is empty.
            Assert.False(Platform.IsWindows);
            Assert.False(Platform.IsMac);
            Assert.Empty(Platform.SystemModelInfo);
            Assert.Equal(VirtualMachine.None, Platform.VirtualMachineType);
            Assert.False(Platform.IsRunningVirtualMachine);
        }

        [Fact]
        public void SingleInstanceAppRunsOnlyOneCopy()
        {
            var name = "talviren-test-" + Guid.NewGuid().ToString("N");
            var app = new SingleInstanceApp(name);
            bool ran = false, seenRunning = false;
            app.RunApp += () =>
            {
                ran = true;
                // The probe runs on a separate thread while RunApp is still executing, so the
                // instance is held by a thread other than the one asking.
                var other = new Thread(() => seenRunning = SingleInstanceApp.IsAppRunning(name));
                other.Start();
                other.Join();
            };
            app.Run();
            Assert.True(ran);
            Assert.True(seenRunning);
            // Once Run returns the instance is released, so the name no longer reads as running.
            Assert.False(SingleInstanceApp.IsAppRunning(name));
            Assert.Equal(@"Global\{" + name + "}", app.GlobalMutexName);
        }
    }

    public class FileHelperTests
    {
        [Fact]
        public void AutoDarkManagerReusesAMatchingDark()
        {
            // A unique name keeps this manager's records and files apart from other runs.
            var manager = new AutoDarkManager("test" + Guid.NewGuid().ToString("N"));
            var dark = new AutoDarkParams { ExpLengthSeconds = 2, TemperatureC = -10, Width = 1024, Height = 1024 };
            manager.RecordDark(dark);
            var light = new AutoDarkParams { ExpLengthSeconds = 2, TemperatureC = -8.5, Width = 1024, Height = 1024 };
            // A matching record alone is not enough; the lookup succeeds only once the dark file
            // exists on disk.
            Assert.Null(manager.GetDarkFilePathIfExists(light));

            var path = manager.GetDarkFilePath(dark);
            File.WriteAllText(path, "dark");
            Assert.Equal(path, manager.GetDarkFilePathIfExists(light));
            // A light at -8.5 matches the -10 dark but one at -12.5 does not, so the accepted
            // difference is above 1.5 and below 2.5. A different width never matches.
            Assert.Null(manager.GetDarkFilePathIfExists(new AutoDarkParams { ExpLengthSeconds = 2, TemperatureC = -12.5, Width = 1024, Height = 1024 }));
            Assert.Null(manager.GetDarkFilePathIfExists(new AutoDarkParams { ExpLengthSeconds = 2, TemperatureC = -10, Width = 512, Height = 1024 }));
            // Exposure has three decimals and temperature one, followed by 1b, 0x, 0y for fields
            // left unset and then width and height.
            Assert.EndsWith("_2.000s_-10.0C_1b_0x_0y_1024w_1024h.fits", path);

            // Clearing deletes the dark files and forgets the records, so lookups fail afterwards.
            manager.ClearAutoDarks();
            Assert.False(File.Exists(path));
            Assert.Null(manager.GetDarkFilePathIfExists(light));
        }

        [Fact]
        public void AutoFocusConfigIsWrittenOnlyWhenMarkedOverwritable()
        {
            // Whatever file the user has is set aside and put back afterwards.
            var path = Paths.AutoFocusClientConfigFile;
            // The unique backup name cannot overwrite another file. The finally block deletes the
            // test's file and moves the original back.
            var backup = path + ".test-backup-" + Guid.NewGuid().ToString("N");
            if (File.Exists(path))
            {
                File.Move(path, backup);
            }
            try
            {
                // Without an existing file the helper writes one headed by the OK_TO_OVERWRITE
                // marker. The exe argument is not copied into FocusServerExe.
                AutoFocusConfigHelper.UpdateAutoFocusConfig("PWI3", 8080, "ignored.exe");
                var lines = File.ReadAllLines(path);
                Assert.Equal("# OK_TO_OVERWRITE", lines[0]);
                Assert.Contains("ServerPort=8080", lines);
                Assert.Contains("FocusServerType=PWI3", lines);
                Assert.Contains(lines, l => l.StartsWith("FocusServerExe=") && !l.Contains("ignored.exe"));

                // Replacing the file with one lacking the marker makes later updates leave it
                // untouched.
                File.WriteAllText(path, "# mine" + Environment.NewLine);
                AutoFocusConfigHelper.UpdateAutoFocusConfig("PWI4", 9090, "x");
                Assert.Equal("# mine" + Environment.NewLine, File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
                if (File.Exists(backup))
                {
                    File.Move(backup, path);
                }
            }
        }

        [Fact]
        public void ErrorCodeTextsAndEplException()
        {
            Assert.Equal("FBI Timeout", Compax3ErrorCodes.GetDescription(Compax3ErrorCodes.FbiTimeout));
            // An unknown code here reports its value in decimal and hex, while the unknown code
            // below gives decimal only.
            Assert.Equal("Code 4660 (0x1234) not found", Compax3ErrorCodes.GetDescription(4660));
            Assert.Equal("SDO protocol timeout", EplErrorCodes.GetDescription(0x05040000));
            Assert.Equal("Code 100663296 not found", EplErrorCodes.GetDescription(0x06000000));
            var x = new SeldelioEplException("Read failed", 0x06090011);
            Assert.Equal(0x06090011, x.EplErrorCode);
            // The message is the given text, two spaces, then the description and the code as
            // eight hex digits.
            Assert.Equal("Read failed  (Description: Subindex does not exist; EPL Code: 06090011)", x.Message);
        }
    }
}
