using System;
using System.Collections.Generic;
using SAPbouiCOM;
using UDOFormManagement.FormUtility;
using UDOFormManagement.UDOExtensionPackage;

namespace UDOFormManagement.UDOCommandUtility
{
    /// <summary>
    /// A command a form runs on an event; false stops the event.
    /// </summary>
    public interface IUDOUICommand
    {
        bool Invoke();
    }

    /// <summary>
    /// A command on an item event: the dispatcher hands it the item and the event before it runs.
    /// </summary>
    public interface IUDOItemCommand
    {
        UiApiItemProxy EventSource { get; set; }
        ItemEvent EventArgs { get; set; }
        object CommandParam { get; set; }
    }

    /// <summary>
    /// The commands of one form, bound to an item uid or to an item type, and to an event type.
    /// </summary>
    internal class UDOUICommandDispatcher
    {
        private Dictionary<string, List<IUDOUICommand>> m_UIDCommands = new Dictionary<string, List<IUDOUICommand>>();
        private Dictionary<string, List<IUDOUICommand>> m_TypeCommands = new Dictionary<string, List<IUDOUICommand>>();

        internal void RegisterCmd(string sourceUID, BoEventTypes eventType, IUDOUICommand command, bool allowMultiple)
        {
            Register(m_UIDCommands, sourceUID + "|" + (int)eventType, command, allowMultiple);
        }

        internal void RegisterCmd(BoFormItemTypes uiType, BoEventTypes eventType, IUDOUICommand command, bool allowMultiple)
        {
            Register(m_TypeCommands, (int)uiType + "|" + (int)eventType, command, allowMultiple);
        }

        /// <summary>
        /// allowMultiple adds the command to those bound before; otherwise it replaces them.
        /// </summary>
        private static void Register(Dictionary<string, List<IUDOUICommand>> map, string key, IUDOUICommand command, bool allowMultiple)
        {
            List<IUDOUICommand> commands;
            if (!map.TryGetValue(key, out commands) || !allowMultiple)
            {
                map[key] = commands = new List<IUDOUICommand>();
            }
            commands.Add(command);
        }

        /// <summary>
        /// The package's actions: each is the class ActionName in its assembly, bound to BindingUid and
        /// BindingEvent with ParamName as its parameter; ignored actions are left out.
        /// </summary>
        internal void RegisterCmdsFromConfig(UDOUIAction[] actions)
        {
            if (actions == null)
            {
                return;
            }
            foreach (UDOUIAction action in actions)
            {
                if (action.IsIgnoreAction)
                {
                    continue;
                }
                action.m_ActivedDomain = AppDomain.CurrentDomain;
                IUDOUICommand command = (IUDOUICommand)action.m_ActivedDomain.CreateInstanceFromAndUnwrap(action.ImplementationAssembly, action.ActionName);
                IUDOItemCommand itemCommand = command as IUDOItemCommand;
                if (itemCommand != null)
                {
                    itemCommand.CommandParam = action.ParamName;
                }
                RegisterCmd(action.BindingUid, (BoEventTypes)action.BindingEvent, command, true);
            }
        }

        /// <summary>
        /// Runs the commands bound to the event's item and to that item's type; false when one of them
        /// stops the event. Events of no item of the form run nothing.
        /// </summary>
        internal bool InvokeItemCommand(UserDefinedFormBase form, ref ItemEvent pVal)
        {
            UiApiItemProxy source = form.GetChildItem(pVal.ItemUID);
            if (source == null)
            {
                return true;
            }
            List<IUDOUICommand> commands = new List<IUDOUICommand>();
            List<IUDOUICommand> bound;
            if (m_UIDCommands.TryGetValue(pVal.ItemUID + "|" + (int)pVal.EventType, out bound))
            {
                commands.AddRange(bound);
            }
            if (m_TypeCommands.TryGetValue((int)source.Type + "|" + (int)pVal.EventType, out bound))
            {
                commands.AddRange(bound);
            }
            bool bubbleEvent = true;
            foreach (IUDOUICommand command in commands)
            {
                IUDOItemCommand itemCommand = command as IUDOItemCommand;
                if (itemCommand != null)
                {
                    itemCommand.EventSource = source;
                    itemCommand.EventArgs = pVal;
                }
                bubbleEvent &= command.Invoke();
            }
            return bubbleEvent;
        }
    }
}
