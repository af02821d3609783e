/*
 * Tests drive the built program end to end: each test writes a known emoticonDefs.xml into a
 * temporary folder, starts the program under script with one answer on stdin, then inspects the
 * rewritten file and the console output. Run starts the process and captures its output; Sort adds
 * on top of Run the checks every successful run must pass and returns the resulting text order for
 * the test to compare. The folder is created per test instance and removed in Dispose, so each
 * test starts from an empty folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace OrganizeEmoticons.Tests
{
    /// <summary>
    /// Runs the built program as a user does: in a fresh working folder, in a pseudo-terminal
    /// from util-linux script (Main ends on Console.ReadKey, which needs a console), with the
    /// answer typed on stdin.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        // Every set in no order, memes and Jordan with two each so that sorting by text shows;
        // "Jordan Wink" has a meme image but goes with Jordan, since name checks come first;
        // "Other" is self-closing, with no alt.
        private const string Defs =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<emoticons>\n" +
            "\t<emoticon defaultKey=\":z\" image=\"meme_z.png\" text=\"Zed\" order=\"1\">\n\t\t<alt>:z</alt>\n\t</emoticon>\n" +
            "\t<emoticon defaultKey=\";j\" image=\"meme_wink.png\" text=\"Jordan Wink\" order=\"2\">\n\t\t<alt>;j</alt>\n\t</emoticon>\n" +
            "\t<emoticon defaultKey=\":o\" image=\"other.png\" text=\"Other\" order=\"3\" />\n" +
            "\t<emoticon defaultKey=\":p\" image=\"priya.png\" text=\"Priya Smile\" order=\"4\">\n\t\t<alt>:p</alt>\n\t</emoticon>\n" +
            "\t<emoticon defaultKey=\":d\" image=\"gif_dance.gif\" text=\"Dance\" order=\"5\">\n\t\t<alt>:d</alt>\n\t</emoticon>\n" +
            "\t<emoticon defaultKey=\":c\" image=\"timecard_in.png\" text=\"Clock\" order=\"6\">\n\t\t<alt>:c</alt>\n\t</emoticon>\n" +
            "\t<emoticon defaultKey=\":)\" image=\"default_smile.png\" text=\"Smile\" order=\"7\">\n\t\t<alt>:)</alt>\n\t\t<alt>:-)</alt>\n\t</emoticon>\n" +
            "\t<emoticon defaultKey=\":a\" image=\"meme_a.png\" text=\"Ace\" order=\"8\">\n\t\t<alt>:a</alt>\n\t</emoticon>\n" +
            "\t<emoticon defaultKey=\":l\" image=\"jordan_laugh.png\" text=\"Jordan Laugh\" order=\"9\">\n\t\t<alt>:l</alt>\n\t</emoticon>\n" +
            "</emoticons>\n";

        /// <summary>
        /// Expected order for answer 1 and for an invalid answer; Ace comes before Zed even though
        /// Zed has order 1, which shows that sets are sorted by text.
        /// </summary>
        private const string Option1 = "Ace,Zed,Dance,Clock,Smile,Jordan Laugh,Jordan Wink,Priya Smile,Other";

        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Run(string answer)
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "OrganizeEmoticons.dll");
            ProcessStartInfo start = new ProcessStartInfo("script")
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // -q suppresses script's own messages, -e passes on the child's exit code, and -c
            // gives the command to run.
            start.ArgumentList.Add("-qec");
            start.ArgumentList.Add("dotnet \"" + dll + "\"");
            // Sending the typescript to /dev/null keeps script from writing a log file into the
            // working folder, which AFolderWithoutTheFileGetsNoFile relies on when it expects the
            // folder to stay empty.
            start.ArgumentList.Add("/dev/null");
            using (Process process = Process.Start(start))
            {
                // Reading starts before stdin is written and before waiting, so a full output pipe
                // cannot block the child while the test waits for it to exit.
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                process.StandardInput.WriteLine(answer);
                process.StandardInput.Close();
                // After 60 seconds the test fails with this message instead of hanging on a
                // program still waiting for input.
                Assert.True(process.WaitForExit(60000), "the program did not exit");
                // The final prompt shows that Main ran to its end rather than stopping early.
                Assert.Contains("Press any key to exit.", output.Result);
                return output.Result;
            }
        }

        // Runs the program on Defs and checks what every run must keep: the backup, the
        // attributes and alt strings, and order renumbered from 1; returns the texts in file order.
        private string Sort(string answer, out string output)
        {
            string defsPath = Path.Combine(folder, "emoticonDefs.xml");
            byte[] original = Encoding.UTF8.GetBytes(Defs);
            File.WriteAllBytes(defsPath, original);
            output = Run(answer);

            // The backup must match the original byte for byte, so the program has to copy the
            // file before it rewrites it.
            Assert.Equal(original, File.ReadAllBytes(Path.Combine(folder, "emoticonDefs_backup.xml")));
            XElement[] before = XDocument.Parse(Defs).Root.Elements("emoticon").ToArray();
            XElement[] after = XDocument.Load(defsPath).Root.Elements("emoticon").ToArray();
            Assert.Equal(before.Length, after.Length);
            for (int i = 0; i < after.Length; i++)
            {
                // Texts are unique in Defs, so Single finds exactly one match; it throws if the
                // program renamed or duplicated an entry.
                XElement was = before.Single(e => (string)e.Attribute("text") == (string)after[i].Attribute("text"));
                Assert.Equal((string)was.Attribute("defaultKey"), (string)after[i].Attribute("defaultKey"));
                Assert.Equal((string)was.Attribute("image"), (string)after[i].Attribute("image"));
                // Alt values are compared in sequence; for Other, which has no alt, both sides are
                // empty.
                Assert.Equal(was.Elements("alt").Select(a => a.Value), after[i].Elements("alt").Select(a => a.Value));
                // Order is renumbered by position in the file: under answer 1, Ace, originally
                // order 8, must come out as 1.
                Assert.Equal((i + 1).ToString(), (string)after[i].Attribute("order"));
            }
            return string.Join(",", after.Select(e => (string)e.Attribute("text")));
        }

        [Theory]
        [InlineData("1", Option1)]
        [InlineData("2", "Smile,Ace,Zed,Dance,Clock,Jordan Laugh,Jordan Wink,Priya Smile,Other")]
        [InlineData("3", "Jordan Laugh,Jordan Wink,Ace,Zed,Dance,Clock,Smile,Priya Smile,Other")]
        [InlineData("4", "Priya Smile,Ace,Zed,Dance,Clock,Smile,Jordan Laugh,Jordan Wink,Other")]
        public void EachChoicePutsItsSetFirstAndBacksUpTheFile(string answer, string expected)
        {
            string output;
            Assert.Equal(expected, Sort(answer, out output));
            Assert.Contains("Which set do you want to show up first", output);
            Assert.DoesNotContain("not a valid code", output);
        }

        [Fact]
        public void AnAnswerThatIsNoCodeFallsBackToOption1()
        {
            string output;
            Assert.Equal(Option1, Sort("x", out output));
            // An unknown answer prints the apology and still sorts as answer 1.
            Assert.Contains("Sorry, not a valid code at this time", output);
        }

        [Fact]
        public void AFolderWithoutTheFileGetsNoFile()
        {
            Assert.Contains("File does not exist", Run("1"));
            // With no defs file, nothing is written: no backup, no new file, and no typescript.
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }
    }
}
