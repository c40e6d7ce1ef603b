// Stand-in for the CRM host's SDK (Act.UI): a plain in-memory application window that a plug-in
// is loaded into. It is not the host; it only lets the plug-in's code run here.
using Act.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);
        void OnUnLoad();
    }

    public delegate void CommandHandler(string urn);

    public enum RegisterType
    {
        UserSettingsBased
    }

    public class ActApplication
    {
        private readonly Dictionary<string, CommandHandler> _commands = new Dictionary<string, CommandHandler>();

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;

        public ActFramework ActFramework { get; } = new ActFramework();
        public Core.Explorer Explorer { get; } = new Core.Explorer();

        /// <summary>
        /// The host's part: the user logs on to the database.
        /// </summary>
        public void LogOn()
        {
            AfterLogon?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The host's part: the user logs off.
        /// </summary>
        public void LogOff()
        {
            BeforeLogoff?.Invoke(this, EventArgs.Empty);
        }

        public void RegisterCommand(string urn, CommandHandler handler, RegisterType registerType)
        {
            _commands[urn] = handler;
        }

        public void RevokeCommand(string urn)
        {
            _commands.Remove(urn);
        }
    }
}

namespace Act.UI.Core
{
    public class Explorer
    {
        public CommandBarCollection CommandBarCollection { get; } = new CommandBarCollection();
    }

    public class CommandBarCollection
    {
        private readonly Dictionary<string, CommandBar> _bars = new Dictionary<string, CommandBar>();

        public CommandBar this[string name]
        {
            get
            {
                if (!_bars.ContainsKey(name))
                {
                    _bars[name] = new CommandBar();
                }
                return _bars[name];
            }
        }
    }

    public class CommandBar
    {
        public CommandBarControl ControlCollection { get; } = new CommandBarControl(null);
    }

    public class CommandBarControl
    {
        public enum ItemDisplayStyle
        {
            TextOnlyInMenus
        }

        private readonly List<CommandBarControl> _subItems = new List<CommandBarControl>();

        public CommandBarControl(string urn)
        {
            Urn = urn;
        }

        public string Urn { get; }
        public ItemDisplayStyle DisplayStyle { get; set; }
        public object Icon { get; set; }

        /// <summary>
        /// This control or the added item below it with the given urn; null where there is none.
        /// </summary>
        public CommandBarControl this[string urn]
        {
            get
            {
                return Urn == urn ? this : _subItems.Select(item => item[urn]).FirstOrDefault(found => found != null);
            }
        }

        public void AddSubItem(CommandBarControl item)
        {
            _subItems.Add(item);
        }

        public void RemoveSubItem(CommandBarControl item)
        {
            _subItems.Remove(item);
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(string text, string toolTip, object image, string urn, object handler, object tag) : base(urn)
        {
        }
    }
}
