// Stand-in for the CRM host's SDK (Act.Framework): a plain in-memory database of contacts,
// opportunities and histories. It is not the host; it only lets the plug-in's code run here.
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.Opportunities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Act.Framework
{
    public class ActFramework
    {
        public ContactManager Contacts { get; } = new ContactManager();
        public HistoryManager Histories { get; } = new HistoryManager();
    }
}

namespace Act.Framework.Contacts
{
    public class Contact
    {
        internal Contact(string fullName)
        {
            FullName = fullName;
        }

        public Guid ID { get; } = Guid.NewGuid();
        public string FullName { get; }
    }

    public class ContactList : IEnumerable<Contact>
    {
        private readonly List<Contact> _contacts;

        internal ContactList(IEnumerable<Contact> contacts)
        {
            _contacts = contacts.ToList();
        }

        public int Count
        {
            get { return _contacts.Count; }
        }

        public IEnumerator<Contact> GetEnumerator()
        {
            return _contacts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Holds one object per contact, so the same contact is the same object wherever it is handed out.
    /// </summary>
    public class ContactManager
    {
        private readonly Dictionary<Guid, Contact> _contacts = new Dictionary<Guid, Contact>();

        /// <summary>
        /// The host's part: stores a new contact.
        /// </summary>
        public Contact CreateContact(string fullName)
        {
            Contact contact = new Contact(fullName);
            _contacts.Add(contact.ID, contact);
            return contact;
        }

        /// <summary>
        /// The stored contacts with the given IDs, in the order given.
        /// </summary>
        public ContactList GetContactsByID(object sortCriteria, Guid[] ids)
        {
            return new ContactList(ids.Select(id => _contacts[id]));
        }
    }
}

namespace Act.Framework.Opportunities
{
    public class Opportunity
    {
        private readonly string _name;
        private readonly ContactList _contacts;

        /// <summary>
        /// The host's part: an opportunity with its contacts.
        /// </summary>
        public Opportunity(string name, params Contact[] contacts)
        {
            _name = name;
            _contacts = new ContactList(contacts);
        }

        public ContactList GetContacts(object sortCriteria)
        {
            return _contacts;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public class OpportunityList : List<Opportunity>
    {
    }
}

namespace Act.Framework.Histories
{
    public class History
    {
        internal History(ContactList contacts, OpportunityList opportunities)
        {
            ContactList = contacts;
            OpportunityList = opportunities;
        }

        /// <summary>
        /// Null when the history is on no opportunity.
        /// </summary>
        public OpportunityList OpportunityList { get; }

        /// <summary>
        /// The contact links as they are now, saved or not.
        /// </summary>
        public ContactList ContactList { get; set; }

        /// <summary>
        /// The contact links as the last Update saved them.
        /// </summary>
        public ContactList SavedContactList { get; private set; }

        public void Update()
        {
            SavedContactList = ContactList;
        }
    }

    public class HistoryManager
    {
        public delegate void CreateHistoryCompleteDelegate(History history);

        public event CreateHistoryCompleteDelegate CreateHistoryComplete;

        /// <summary>
        /// The host's part: creates and saves a history, then tells who listens.
        /// </summary>
        public History CreateHistory(Contact[] contacts, params Opportunity[] opportunities)
        {
            OpportunityList opportunityList = null;
            if (opportunities.Length > 0)
            {
                opportunityList = new OpportunityList();
                opportunityList.AddRange(opportunities);
            }
            History history = new History(new ContactList(contacts), opportunityList);
            history.Update();
            CreateHistoryComplete?.Invoke(history);
            return history;
        }
    }
}
