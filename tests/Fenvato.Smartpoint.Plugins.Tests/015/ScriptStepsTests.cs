using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fenvato.Smartpoint.Helpers.PNR;
using Fenvato.Smartpoint.StandIn;
using Fenvato.TravelData;
using SmartButtons.Classes;
using SmartButtons.Models;
using SmartButtons.ProcessingLogic;
using Xunit;

namespace Fenvato.Smartpoint.Plugins.Tests.Part015
{
    // The steps of a script as the engine (ButtonsVm.RunSmartButton) runs them, each through its own processor;
    // the engine's loop itself builds each step's WPF question grid and does not run here.
    public class ScriptStepsTests
    {
        public ScriptStepsTests()
        {
            StandInHost.Reset();
        }

        /// <summary>The button of the script, with its variables put in as the engine does.</summary>
        private static ButtonConfig Button(string steps, Dictionary<string, string> variables = null)
        {
            ButtonConfig config = Helper.GenerateButtonsConfig(XElement.Parse("<ButtonConf ButtonName=\"Test\">" + steps + "</ButtonConf>"));
            // The processors write their results into this dictionary, and the tests index it by
            // name afterwards, so it is never left null.
            config.VariableVsdValue = variables ?? new Dictionary<string, string>();
            // Resolves [Name] variables through Helper with this config, dropping the fourth
            // argument. In the RunCommand test, "[Agent]" with Agent="ab" ends up as AB in
            // "*X7Y8Z9/AB".
            config.InsertVariableFunct = (input, decrypt, upper, _) => Helper.InsertVariableToString(input, decrypt, config, upper);
            return config;
        }

        [Fact]
        public void RunCommandSendsTheEntryWithItsVariablesAndReadsTheReply()
        {
            PnrHelper.Instance.CurrentBookingFile = new BookingFile { RecordLocator = "X7Y8Z9" };
            // The canned reply is keyed by the exact entry the step must send. Its two lines are
            // split on the line break, as the assertion on the second line shows.
            HostTerminal.Responses["*X7Y8Z9/AB"] = "X7Y8Z9/AB LONGB\r\n 1.1SMITH/JOHN MR";
            ButtonConfig config = Button("<RunCommand StandardCommand=\"True\">*%RecordLocator%/[Agent]</RunCommand>",
                new Dictionary<string, string> { ["Agent"] = "ab" });
            List<ConfigContainer> steps = config.ReadAllXElementsFromConfig();

            // The step gets the whole step list as well as its own container. It returns whether
            // the script should stop and gives out the reply's lines.
            bool abort = new RunCommand(config, steps[0]).ProcessRunCommand(steps, out var lines);

            Assert.False(abort);
            Assert.Equal(new[] { "*X7Y8Z9/AB" }, HostTerminal.SentEntries);
            Assert.Contains(" 1.1SMITH/JOHN MR", lines);
        }

        /// <summary>
        /// Worked on " 1SMITH/JANE MR": StartFrom 2 counts from zero, so six characters from S give
        /// SMITH/. The replacement [Title] is itself resolved to MRS. Group 2 of the match is JANE,
        /// and the string is 15 characters long.
        /// </summary>
        [Theory]
        [InlineData("Substring", "<Argument Name=\"StartFrom\">2</Argument><Argument Name=\"Length\">6</Argument>", "SMITH/")]
        [InlineData("Replace", "<Argument Name=\"ReplaceFrom\">MR</Argument><Argument Name=\"ReplaceTo\">[Title]</Argument>", " 1SMITH/JANE MRS")]
        [InlineData("Regex", "<Argument Name=\"Pattern\">([A-Z]+)/([A-Z]+)</Argument><Argument Name=\"SingleMatch\">True</Argument><Argument Name=\"GroupNumberValue\">2</Argument>", "JANE")]
        [InlineData("StringLength", "", "15")]
        public void StringOperationPutsItsResultInTheVariable(string operation, string arguments, string expected)
        {
            ButtonConfig config = Button($"<StringOperation VarName=\"Out\" Type=\"{operation}\" Source=\"[Line]\"><Arguments>{arguments}</Arguments></StringOperation>",
                new Dictionary<string, string> { ["Line"] = " 1SMITH/JANE MR", ["Title"] = "MRS" });
            ConfigContainer container = config.ReadAllXElementsFromConfig().Single();

            new StringOperation(config, container).ProcessStringOperation();

            Assert.Equal(expected, config.VariableVsdValue["Out"]);
        }

        [Theory]
        [InlineData("[Count] == 3", true)]
        [InlineData("[Count] > 10", false)]
        [InlineData("[Count] < 10 AND [City] == LON", true)]
        [InlineData("[Count] > 10 OR [City] != LON", false)]
        [InlineData("[City] == PAR OR [Count] >= 3", true)]
        public void ConditionIsEvaluatedOnTheVariables(string condition, bool expected)
        {
            ButtonConfig config = Button("<ConditionalAction Condition=\"" + System.Security.SecurityElement.Escape(condition) + "\"><True /></ConditionalAction>",
                new Dictionary<string, string> { ["Count"] = "3", ["City"] = "LON" });
            ConfigContainer container = config.ReadAllXElementsFromConfig().Single();

            // Evaluated directly with Count=3 and City=LON. [Count] > 10 OR [City] != LON is false
            // because both sides are false, while [City] == PAR OR [Count] >= 3 is true through
            // its second side.
            Assert.Equal(expected, new ConditionalAction(config, container).EvaluateIfExpressionWithGroups(condition, config.VariableVsdValue));
        }

        [Theory]
        [InlineData("<GetString VarName=\"Out\" Row=\"2\" Column=\"5\" Length=\"5\" />", "SMITH")]
        [InlineData("<GetString VarName=\"Out\" RowSearch=\"JONES\" Column=\"5\" Length=\"5\" />", "JONES")]
        [InlineData("<GetString VarName=\"Out\">([A-Z]+)/([A-Z]+) M</GetString>", "JOHN;ANN")]
        public void GetStringReadsTheReplyOnTheScreen(string step, string expected)
        {
            ButtonConfig config = Button(step);
            ConfigContainer container = config.ReadAllXElementsFromConfig().Single();
            var reply = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new[] { "X7Y8Z9/AB LONGB", " 1.1SMITH/JOHN MR", " 2.1JONES/ANN MS" });

            new GetString(config, container).ProcessGetString(reply);

            Assert.Equal(expected, config.VariableVsdValue["Out"]);
        }

        /// <summary>
        /// Worked on 120;80;95.5;80: unique values drop the second 80, leaving a count of 3.
        /// Maximum is 120, so values compare as numbers; as text, 95.5 would win. Sum is
        /// 120+80+95.5+80 = 375.5.
        /// </summary>
        [Theory]
        [InlineData("First", "", "120")]
        [InlineData("Last", "", "80")]
        [InlineData("Count", "", "4")]
        [InlineData("Count", "Value", "3")]
        [InlineData("Maximum", "", "120")]
        [InlineData("Sum", "", "375.5")]
        public void ManageCollectionReturnsThePartOfTheList(string action, string unique, string expected)
        {
            ButtonConfig config = Button($"<ManageCollection VarName=\"Out\" ActionType=\"{action}\" FilterUnique=\"{unique}\">[Fares]</ManageCollection>",
                new Dictionary<string, string> { ["Fares"] = "120;80;95.5;80" });
            ConfigContainer container = config.ReadAllXElementsFromConfig().Single();

            new ManageCollection(config, container).ProcessManageCollection();

            Assert.Equal(expected, config.VariableVsdValue["Out"]);
        }

        // A list that splits into no entries gives First nothing to return, also as value and key together.
        [Fact]
        public void ManageCollectionOfAnEmptyListReturnsNothing()
        {
            ButtonConfig config = Button("<ManageCollection VarName=\"Out\" ActionType=\"First\" Return=\"ValueKey\">[Fares]</ManageCollection>",
                new Dictionary<string, string> { ["Fares"] = ";;" });

            new ManageCollection(config, config.ReadAllXElementsFromConfig().Single()).ProcessManageCollection();

            // Either null or an empty string passes.
            Assert.True(string.IsNullOrEmpty(config.VariableVsdValue["Out"]));
        }

        // The editor offers a step's attributes from XmlPossibleElements.xml: each one it offers for a file step is one
        // that changes the step the engine reads.
        [Fact]
        public void EachAttributeTheEditorOffersForAFileStepIsRead()
        {
            string offered = Path.Combine(Path.GetDirectoryName(typeof(Helper).Assembly.Location), "SmartButtonsConfiguration", "XmlPossibleElements.xml");
            // Joins every public property of the parsed FileOperationData with |, so a change to
            // any one of them gives a different string. Each call parses the XML afresh through
            // Button.
            string Read(XElement step) => string.Join("|", typeof(FileOperationData).GetProperties()
                .Select(p => p.GetValue(Button(step.ToString()).ReadAllXElementsFromConfig().Single().FileOperation)));
            XElement plain = XElement.Parse("<FileOperation Mode=\"Append\"><FilePath>out.txt</FilePath></FileOperation>");
            foreach (XElement attribute in XDocument.Load(offered).Root.Element("FileOperation").Elements())
            {
                var step = new XElement(plain);
                // The value is the first of the ;-separated options in the offered Value
                // attribute, or Out where there is none. SetAttributeValue replaces an attribute
                // the baseline already has, such as Mode.
                step.SetAttributeValue(attribute.Name, attribute.Attribute("Value")?.Value.Split(';')[0] ?? "Out");

                Assert.NotEqual(Read(plain), Read(step));
            }
        }
    }
}
