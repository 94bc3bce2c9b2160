/*
 * Checks engine rules in-process, without building packages. Conditions are tokenized, built into
 * an expression and evaluated against a Hashtable of shared properties, with errors reported by
 * exception type and column. The tests also cover property expansion, action XML written and read
 * back with and without a namespace, and action-list name rules. The ThreadSafeUI check runs in
 * its own application domain and returns its failure as text, on which the test thread then
 * asserts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Conditionals;
using Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions;
using Ralbevio.LannoRex.Update.Engine.Core;
using Xunit;

namespace Ralbevio.LannoRex.Update.Tests
{
    /// <summary>
    /// Plain settings type, used both as a single nested value and as list items of the serialized
    /// action.
    /// </summary>
    public class FolderSetting
    {
        public DayOfWeek Day { get; set; }
        public string Path { get; set; }
    }

    /// <summary>A custom action with the kinds of properties the built-in actions have.</summary>
    public class SettingsAction : UpdateAction
    {
        private readonly List<FolderSetting> mFolders = new List<FolderSetting>();

        /// <summary>
        /// The default is non-null, so reading back null shows that an explicit null is written
        /// rather than the default being restored.
        /// </summary>
        public string Text { get; set; } = "default";
        public int? Count { get; set; }
        public DateTime When { get; set; }
        public string[] Names { get; set; }
        public FolderSetting Target { get; set; }
        /// <summary>
        /// There is no setter, so reading the XML can only add to the existing list.
        /// </summary>
        public List<FolderSetting> Folders { get { return mFolders; } }
        /// <summary>
        /// Declared as object, so the decimal 2.5 must come back as a decimal and not just as its
        /// text.
        /// </summary>
        public object Anything { get; set; }

        public override void Execute(UpdateContext context) { }
        public override void RollbackExecute(UpdateContext context) { }
    }

    /// <summary>
    /// The rules the engine jobs rest on: conditions, shared-property expansion, the action XML,
    /// action-list names and the thread the update UI is called on.
    /// </summary>
    public class EngineRuleTests
    {
        /// <summary>
        /// Columns start at zero: '$(Count) &gt;' fails at 10, its end, and 'Flag == 1' fails at 0
        /// because a bare word is no property reference. '$(Missing)' is not equal to the empty
        /// string. Comparing a string with a boolean, or using a string alone, throws
        /// InvalidOperationException. An empty condition builds no expression.
        /// </summary>
        [Theory]
        [InlineData("$(Count) > 3 and $(Count) <= 5", true)]
        [InlineData("$(Count) == '5.0'", true)]
        [InlineData("$(Name) = \"SETUP\" && !$(Flag)", false)]
        [InlineData("not ($(Flag) and $(Count) < 2) or false", true)]
        [InlineData("$(Missing) == \"\"", false)]
        [InlineData("$(Missing) != $(Other)", false)]
        [InlineData("\"abc\" < 'abd' || 1 > 2", true)]
        [InlineData("$(Text) == \"it's \"\"here\"\"\"", true)]
        [InlineData("", null)]
        [InlineData("$(Count) >", "SyntaxException@10")]
        [InlineData("($(Flag)", "SyntaxException@8")]
        [InlineData("Flag == 1", "SyntaxException@0")]
        [InlineData("$(Name) > true", "InvalidOperationException")]
        [InlineData("$(Name)", "InvalidOperationException")]
        public void ConditionsParseAndEvaluateAgainstSharedProperties(string condition, object expected)
        {
            var properties = new Hashtable { { "Count", 5 }, { "Name", "Setup" }, { "Flag", true }, { "Text", "it's \"here\"" } };
            object result;
            try
            {
                Expression expression = ExpressionBuilder.Build(new ParsingContext(), new Tokenizer(condition));
                // A null expression, from the empty input, gives null instead of a truth value.
                result = (expression == null) ? null : (object)expression.Evaluate(new EvaluationContext(properties)).IsTrue;
            }
            catch (SyntaxException ex)
            {
                result = "SyntaxException@" + ex.Position.Column;
            }
            catch (InvalidOperationException ex)
            {
                result = ex.GetType().Name;
            }
            Assert.Equal(expected, result);
        }

        [Fact]
        public void ConditionListsTheSharedPropertiesItUses()
        {
            Expression expression = ExpressionBuilder.Build(new ParsingContext(), new Tokenizer("$(A) == 1 or ($(B) and not $(A))"));
            // References come out in order of appearance with duplicates kept: A, B, A.
            Assert.Equal(new[] { "A", "B", "A" }, expression.GetExpressionItems<SharedPropertyValue>().Select(p => p.Name));
        }

        [Theory]
        [InlineData(@"$(AppDir)\bin\$(Name).exe", @"C:\App\bin\Tool.exe")]
        [InlineData("$(Unset) and $(Version)", "$(Unset) and 1.5")]
        [InlineData("no references", "no references")]
        public void ExpansionReplacesSetSharedProperties(string input, string expected)
        {
            // Unset references stay literal ('$(Unset)'), and the decimal prints as 1.5.
            var properties = new Hashtable { { "AppDir", @"C:\App" }, { "Name", "Tool" }, { "Version", 1.5m } };
            var context = new UpdateContext(UpdateState.ExecutingCritical, null, null, null, null, properties);
            Assert.Equal(expected, context.ExpandSharedProperties(input));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("http://www.vendor.example/LannoRexUpdate/UpdateSchema")]
        public void SerializedActionsReadBackWithTheirSettings(string xmlNamespace)
        {
            var action = new SettingsAction
            {
                Text = null,
                Count = 7,
                When = new DateTime(2020, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc),
                Names = new[] { "a", "b" },
                Target = new FolderSetting { Day = DayOfWeek.Friday, Path = "x" },
                Anything = 2.5m,
            };
            action.Folders.Add(new FolderSetting { Day = DayOfWeek.Monday, Path = "<&>" });
            var serializer = new ActionSerializer(xmlNamespace);
            // The info written with the action holds its description, its use-condition flag and
            // its condition text.
            string xml = Write(serializer, action, new ActionSerializationInfo("Copies the files", true, "$(A) == 1"));

            ActionSerializationInfo info;
            var read = (SettingsAction)serializer.Deserialize(XmlReader.Create(new StringReader(xml)), out info);
            Assert.Equal(new object[] { "Copies the files", true, "$(A) == 1" }, new object[] { info.Description, info.UseCondition, info.Condition });
            Assert.Null(read.Text);
            // When keeps its milliseconds and its Utc kind, and the names join back to 'a,b'.
            Assert.Equal(new object[] { 7, action.When, DateTimeKind.Utc, "a,b", DayOfWeek.Friday, "x", 2.5m },
                new object[] { read.Count, read.When, read.When.Kind, string.Join(",", read.Names), read.Target.Day, read.Target.Path, read.Anything });
            // '<&>' round-trips, so the writer escapes XML's special characters.
            Assert.Equal("Monday <&>", string.Join(";", read.Folders.Select(f => f.Day + " " + f.Path)));
        }

        private static string Write(ActionSerializer serializer, UpdateAction action, ActionSerializationInfo info)
        {
            var text = new StringWriter();
            // The using block closes the writer, flushing it before the text is read.
            using (XmlWriter writer = XmlWriter.Create(text, ActionSerializer.CreateWriterSettings()))
                serializer.Serialize(writer, action, "Action", info);
            return text.ToString();
        }

        /// <summary>
        /// Letters, digits, spaces and '_', '.', '-' are kept, and an empty name is invalid. Other
        /// characters are dropped, so 'a/b&lt;c&gt;"' becomes 'abc'.
        /// </summary>
        [Theory]
        [InlineData("Main", true, "Main")]
        [InlineData("Install service_2.x-86", true, "Install service_2.x-86")]
        [InlineData("", false, "")]
        [InlineData("a/b<c>\"", false, "abc")]
        public void ActionListNamesKeepLettersDigitsSpacesAndSomeMarks(string name, bool valid, string madeValid)
        {
            Assert.Equal(valid, UpdateEngine.IsActionListNameValid(name));
            Assert.Equal(madeValid, UpdateEngine.MakeActionListNameValid(name));
        }

        /// <summary>
        /// Records the managed thread of Open, Update and the prompt. Close raises Closed, which
        /// reaches the test through safe.Closed and ends the loop.
        /// </summary>
        private class RecordingUI : IUpdateUI
        {
            public readonly List<int> Threads = new List<int>();
            public event EventHandler Closed;
            public event EventHandler RequestCancel;
            public event EventHandler RequestPause;
            public event EventHandler RequestResume;
            public void Open(UpdateUIContext context) { Threads.Add(Thread.CurrentThread.ManagedThreadId); }
            public void Update(UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum) { Threads.Add(Thread.CurrentThread.ManagedThreadId); }
            public void Finish(UpdateResult result, string description, Exception updateError) { }
            /// <summary>
            /// Always answers Yes, so a No from the wrapper shows that the call never reached this
            /// UI.
            /// </summary>
            public YesNoResponse ShowYesNoPrompt(string message) { Threads.Add(Thread.CurrentThread.ManagedThreadId); return YesNoResponse.Yes; }
            public void Close() { Closed(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Runs in an application domain of its own: under Mono, once another thread of a domain has
        /// made WinForms controls (the editor's tests), a message loop there no longer ends on ExitThread.
        /// </summary>
        [Fact]
        public void ThreadSafeUICallsTheUIOnTheThreadThatMadeIt()
        {
            // Copies the current domain's setup and builds the runner inside the new domain, so
            // its WinForms loop never shares a domain with the editor's UI thread.
            AppDomain domain = AppDomain.CreateDomain("ThreadSafeUI", null, AppDomain.CurrentDomain.SetupInformation);
            string failure = ((ThreadSafeUIRun)domain.CreateInstanceAndUnwrap(typeof(ThreadSafeUIRun).Assembly.FullName, typeof(ThreadSafeUIRun).FullName)).Run();
            Assert.True(failure == null, failure);
        }

        public class ThreadSafeUIRun : MarshalByRefObject
        {
            public string Run()
            {
                try
                {
                    var ui = new RecordingUI();
                    ThreadSafeUI safe = null;
                    int uiThread = 0;
                    // Signalled once safe has been built and opened on the loop thread, so the
                    // test thread reads safe only after it is assigned.
                    var ready = new ManualResetEvent(false);
                    var loop = new Thread(() =>
                    {
                        uiThread = Thread.CurrentThread.ManagedThreadId;
                        safe = new ThreadSafeUI(ui);
                        var context = new ApplicationContext();
                        // Closing the UI ends the loop, which lets the Join below succeed.
                        safe.Closed += (s, e) => context.ExitThread();
                        safe.Open(new UpdateUIContext(0, 1));
                        ready.Set();
                        Application.Run(context);
                    });
                    loop.SetApartmentState(ApartmentState.STA);
                    loop.IsBackground = true;
                    loop.Start();
                    ready.WaitOne();

                    // The test thread differs from the creating thread, so every call below has to
                    // be marshalled.
                    Assert.True(safe.InvokeRequired);
                    safe.Update(UpdateUIState.Running, UpdateState.ExecutingCritical, "x", 1, 2);
                    Assert.Equal(YesNoResponse.Yes, safe.ShowYesNoPrompt("?"));
                    safe.Close();
                    // Close must end the loop within 10 s.
                    Assert.True(loop.Join(10000));
                    Assert.Equal(YesNoResponse.No, safe.ShowYesNoPrompt("after close"));
                    // Exactly three calls reached the UI, Open, Update and the first prompt, all
                    // on the loop thread; the prompt after close never got there.
                    Assert.Equal(new[] { uiThread, uiThread, uiThread }, ui.Threads);
                    return null;
                }
                catch (Exception ex)
                {
                    // Any failure, assertions included, becomes text returned to the calling
                    // domain.
                    return ex.ToString();
                }
            }
        }
    }
}
