/*
 * Builds a contact list and opportunities from command-line text, then drives ActApplication in
 * host order: load the plug-in, log on, create one history, log off, unload. CreateHistory saves
 * the history and raises CreateHistoryComplete before it returns. So the printed SavedContactList
 * shows whatever was last saved, including any save made during that event.
 */
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using Act.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeRia.HistoryWatch;
using ZalmeRia.Utilities;

namespace ZalmeRia.Example
{
    /// <summary>
    /// Plays the CRM host's part: loads the plug-in, logs on and creates one history from the
    /// command line.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: dotnet run --project example -- \"<the history's contacts>\" [\"<opportunity>=<its contacts>\" ...]");
                return;
            }

            ActApplication actApp = new ActApplication();
            IPlugin plugin = new MainClass();
            plugin.OnLoad(actApp);
            actApp.LogOn();

            // The same name is the same contact.
            Dictionary<string, Contact> contactsByName = new Dictionary<string, Contact>();
            // Splits on commas, drops blank entries and trims the rest. Each new name creates one
            // contact, and a repeated name reuses that contact. For example, "Alice, Bob,,Alice"
            // gives three entries, and the first and third are the same object.
            Func<string, Contact[]> getContacts = names => names
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(name => contactsByName.TryGetValue(name, out Contact contact) ? contact : contactsByName[name] = actApp.ActFramework.Contacts.CreateContact(name))
                .ToArray();

            Contact[] historyContacts = getContacts(args[0]);
            // Each further argument is split at its first '=' only. "Deal=Alice,Carol" gives
            // opportunity "Deal" with those contacts, and a bare "Deal" gives one with none.
            Opportunity[] opportunities = args.Skip(1)
                .Select(arg => arg.Split('=', 2))
                .Select(parts => new Opportunity(parts[0], getContacts(parts.Length > 1 ? parts[1] : "")))
                .ToArray();
            // With no opportunity arguments the array is empty, so the history's OpportunityList
            // is null.
            History history = actApp.ActFramework.Histories.CreateHistory(historyContacts, opportunities);

            Logger logger = Logger.GetInstance();
            logger.WriteHeading("History contacts: " + string.Join(", ", history.SavedContactList.Select(contact => contact.FullName)));
            logger.PrintLine("Log file: " + Logger.GetFolderPath() + "\\debug.log");

            // Logs off before unloading, the reverse of the start-up order.
            actApp.LogOff();
            plugin.OnUnLoad();
        }
    }
}
