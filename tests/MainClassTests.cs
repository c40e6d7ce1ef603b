/*
 * Each test builds its own ActApplication with the plug-in loaded, creates histories through
 * HistoryManager and checks the names in SavedContactList. Together the tests expect the history's
 * own contacts to come first, followed by each opportunity's contacts once, in order. A history on
 * no opportunity, or on one without contacts, keeps its links, and so does one whose merged list
 * fails to load. A history is handled once after a second LogOn and left alone before any LogOn.
 */
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.UI;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using ZalmeRia.HistoryWatch;

// The plug-in and the log share one log file and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalmeRia.Tests
{
    public class MainClassTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so contacts and handlers never carry over between
        /// tests.
        /// </summary>
        private readonly ActApplication _actApp = new ActApplication();

        /// <summary>
        /// Loads without logging on, so each test decides when LogOn happens;
        /// HistoryCreatedBeforeLogOnIsLeftAlone depends on this.
        /// </summary>
        public MainClassTests()
        {
            IPlugin plugin = new MainClass();
            plugin.OnLoad(_actApp);
        }

        /// <summary>
        /// Contacts are made in this application's ContactManager, so looking them up by ID
        /// succeeds.
        /// </summary>
        private Contact Contact(string name)
        {
            return _actApp.ActFramework.Contacts.CreateContact(name);
        }

        private History CreateHistory(Contact[] contacts, params Opportunity[] opportunities)
        {
            return _actApp.ActFramework.Histories.CreateHistory(contacts, opportunities);
        }

        /// <summary>
        /// Reads the list the last Update saved; CreateHistory has already saved once before
        /// raising its event.
        /// </summary>
        private static string[] Saved(History history)
        {
            return history.SavedContactList.Select(contact => contact.FullName).ToArray();
        }

        [Fact]
        public void HistoryWithNoContactsTakesTheOpportunitys()
        {
            _actApp.LogOn();

            History history = CreateHistory(new Contact[0], new Opportunity("Big deal", Contact("Alice"), Contact("Bob")));

            Assert.Equal(new[] { "Alice", "Bob" }, Saved(history));
        }

        [Fact]
        public void HistoryKeepsItsOwnContactsFirstAndGainsEachOtherContactOnce()
        {
            _actApp.LogOn();
            Contact alice = Contact("Alice"), bob = Contact("Bob"), carol = Contact("Carol"), eve = Contact("Eve");

            // Trace: own Eve, Carol; then Alice, Bob; then Bob and Carol are repeats, leaving only
            // Dan. Result: Eve, Carol, Alice, Bob, Dan.
            History history = CreateHistory(new[] { eve, carol }, new Opportunity("Big deal", alice, bob), new Opportunity("Renewal", bob, Contact("Dan"), carol));

            Assert.Equal(new[] { "Eve", "Carol", "Alice", "Bob", "Dan" }, Saved(history));
        }

        [Fact]
        public void HistoryOnNoOpportunityOrOnOneWithoutContactsKeepsItsLinks()
        {
            _actApp.LogOn();
            Contact carol = Contact("Carol");

            // The first history has a null OpportunityList; the second has one opportunity with an
            // empty contact list.
            Assert.Equal(new[] { "Carol" }, Saved(CreateHistory(new[] { carol })));
            Assert.Equal(new[] { "Carol" }, Saved(CreateHistory(new[] { carol }, new Opportunity("Empty"))));
        }

        [Fact]
        public void HistoryKeepsItsContactsWhenTheMergedListCannotBeLoaded()
        {
            _actApp.LogOn();
            // A contact of another database: looking it up by ID here fails.
            Contact stranger = new ActApplication().ActFramework.Contacts.CreateContact("Stranger");

            // The stranger's ID is absent from this application's ContactManager dictionary, so
            // GetContactsByID throws KeyNotFoundException.
            History history = CreateHistory(new[] { Contact("Carol") }, new Opportunity("Big deal", stranger));

            Assert.Equal(new[] { "Carol" }, Saved(history));
        }

        [Fact]
        public void HistoryIsHandledOnceAfterLoggingOffAndOnAgain()
        {
            _actApp.LogOn();
            _actApp.LogOff();
            _actApp.LogOn();
            // A unique name means the match count sees only this test's lines in the shared log,
            // despite two LogOn calls.
            string name = "Deal " + Guid.NewGuid();

            CreateHistory(new Contact[0], new Opportunity(name, Contact("Alice")));

            Assert.Single(Regex.Matches(LoggerTests.LogFile(), "Now processing Opp - " + name));
        }

        [Fact]
        public void HistoryCreatedBeforeLogOnIsLeftAlone()
        {
            History history = CreateHistory(new[] { Contact("Carol") }, new Opportunity("Big deal", Contact("Alice")));

            Assert.Equal(new[] { "Carol" }, Saved(history));
        }
    }
}
