using Act.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeRia.Utilities;

namespace ZalmeRia.HistoryWatch
{
    /// <summary>
    /// Plugin that links an opportunity's contacts to each new history record attached to that
    /// opportunity.
    /// </summary>
    public class MainClass : IPlugin
    {
        #region Data Members

        private ActApplication _actApp;
        Logger logger = Logger.GetInstance();
        #endregion

        #region Implementing the IPlugin interface

        public void OnLoad(ActApplication actApp)
        {
            _actApp = actApp;
            _actApp.AfterLogon += new EventHandler(AfterLogon);
            _actApp.BeforeLogoff += new EventHandler(BeforeLogoff);
        }

        /// <summary>
        /// Subscribes to history creation once the user has logged on
        /// </summary>
        /// <param name="Sender">The object that raised the event</param>
        /// <param name="e">Any event arguments we might get</param>
        private void AfterLogon(object Sender, EventArgs e)
        {
            // Subscribed after logon because the framework's history manager is used only once a
            // database session exists.
            _actApp.ActFramework.Histories.CreateHistoryComplete += new Act.Framework.Histories.HistoryManager.CreateHistoryCompleteDelegate(History_CreateHistoryComplete);
        }


        private void BeforeLogoff(object Sender, EventArgs e)
        {
            // AfterLogon subscribes again on the next logon.
            _actApp.ActFramework.Histories.CreateHistoryComplete -= new Act.Framework.Histories.HistoryManager.CreateHistoryCompleteDelegate(History_CreateHistoryComplete);
        }

        // Adds a custom item to a command bar
        // - urn can be e.g. "MyPluginFolder.TopLevelMenuItem"
        // or "MyPluginFolder.TopLevelMenuItem/SubMenuItem1"
        // or "MyPluginFolder.TopLevelMenuItem/SubMenuItem1/SubMenuItem2"
        // - Handler can be null if the URN represents a submenu item
        private void AddMenuItem(string urn, string MenuText, CommandHandler Handler)
        {           
            // First remove it if it already exists
            if (MenuItemExists(urn))
            {
                RemoveMenuItem(urn);
            }

            // Find the parent command
            Act.UI.Core.CommandBarControl parentMenu = _actApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[GetParentControlURN(urn)];

            // Create the new command bar button
            Act.UI.Core.CommandBarButton menuItem = new Act.UI.Core.CommandBarButton(MenuText, MenuText, null, urn, null, null);
            menuItem.DisplayStyle = Act.UI.Core.CommandBarControl.ItemDisplayStyle.TextOnlyInMenus;
            menuItem.Icon = null;

            // Register the command
            _actApp.RegisterCommand(urn, new CommandHandler(Handler), Act.UI.RegisterType.UserSettingsBased);

            // Attach to the parent command
            parentMenu.AddSubItem(menuItem);
        }

        // Returns true if a given menu item urn exists in the current
        // Act application, false if not
        private bool MenuItemExists(string urn)
        {
            return _actApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[urn] != null;
        }

        // Returns a command's parent control urn
        private string GetParentControlURN(string urn)
        {
            //Search for the last "/" to isolate the menu name
            return urn.Substring(0, urn.LastIndexOf("/"));
        }

        // Removes a command from the application
        private void RemoveMenuItem(string urn)
        {
            // Revokes the command before detaching its menu control so no handler stays
            // registered.
            _actApp.RevokeCommand(urn);

            Act.UI.Core.CommandBarControl MenuToRemove = _actApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[urn];
            _actApp.Explorer.CommandBarCollection["Connected Menus"].ControlCollection[GetParentControlURN(urn)].RemoveSubItem(MenuToRemove);
        }

        public void OnUnLoad()
        {
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Any exception is logged and swallowed so a failure here never propagates into the
        /// history creation flow.
        /// </summary>
        private void History_CreateHistoryComplete(Act.Framework.Histories.History history)
        {
            try
            {
                logger.Write("New history Created");
                Act.Framework.Opportunities.OpportunityList opportunities = history.OpportunityList;
                // A null list means the history is not linked to an opportunity.
                if (opportunities == null)
                {
                    logger.Write("History not attached to an Opportunity. Skipping.");
                    return;
                }
                foreach (Act.Framework.Opportunities.Opportunity opp in opportunities)
                {
                    logger.Write("Now processing Opp - " + opp);
                    Act.Framework.Contacts.ContactList oppContacts = opp.GetContacts(null);
                    // Re-read on every pass because an earlier opportunity may have replaced the
                    // history's contacts.
                    Act.Framework.Contacts.ContactList histContacts = history.ContactList;
                    if (oppContacts == null || oppContacts.Count == 0)
                    {
                        logger.Write("Null or empty contactlist. Skipping");
                        continue;
                    }
                    // With no existing contacts the opportunity's list is assigned as is;
                    // otherwise the two are merged without duplicates.
                    if (histContacts == null || histContacts.Count == 0)
                    {
                        history.ContactList = oppContacts;
                    }
                    else
                    {
                        AddContactsToHistory(oppContacts, history);
                    }
                }
                // Single save after all opportunities are processed; merged cases also save inside
                // AddContactsToHistory.
                history.Update();
            }
            catch (Exception exc)
            {
                logger.LogError(exc.Message);
            }
        }

        /// <summary>
        /// Returns null on failure; the caller then leaves the history's contacts as they are.
        /// </summary>
        private Act.Framework.Contacts.ContactList CreateContactList(List<Act.Framework.Contacts.Contact> lstContacts)
        {
            try
            {
                List<Guid> lstContactIds = new List<Guid>();
                foreach (Act.Framework.Contacts.Contact contact in lstContacts)
                {
                    lstContactIds.Add(contact.ID);
                }
                // Reloads contacts by ID to build a framework ContactList from a plain list.
                return _actApp.ActFramework.Contacts.GetContactsByID(null, lstContactIds.ToArray());
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Keeps the history's current contacts in their order and appends only contacts not
        /// already present.
        /// </summary>
        private void AddContactsToHistory(Act.Framework.Contacts.ContactList lstContacts, Act.Framework.Histories.History history)
        {
            try
            {
                Act.Framework.Contacts.ContactList historyContacts = history.ContactList;
                List<Act.Framework.Contacts.Contact> lstMergedContacts = new List<Act.Framework.Contacts.Contact>();
                foreach (Act.Framework.Contacts.Contact con in historyContacts)
                {
                    lstMergedContacts.Add(con);
                }
                foreach (Act.Framework.Contacts.Contact con in lstContacts)
                {
                    // Contains relies on Contact equality; if that is reference-based, the same
                    // contact loaded twice counts as distinct.
                    if (!lstMergedContacts.Contains(con))
                    {
                        logger.Write("Adding contact to history -- Name: " + con.FullName);
                        lstMergedContacts.Add(con);
                    }
                }
                Act.Framework.Contacts.ContactList newContactList = CreateContactList(lstMergedContacts);
                if (newContactList == null)
                {
                    return;
                }
                history.ContactList = newContactList;     
                history.Update();
                logger.Write("History is now linked to new contacts.");
            }
            catch (Exception ex)
            {
                logger.LogError("Error while adding contacts to note.   -   " + ex.Message);
            }
        }

        #endregion


    }
}
