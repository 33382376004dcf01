// Stand-in for the xCAD framework's UI parts (Xarial.XCad.UI, not served): command groups and
// context menus that the host clicks and asks for their state, property pages and popup windows.
// The host draws nothing: a page shows nothing, a popup only holds its window.
using System;
using System.Collections.Generic;
using Xarial.XCad.UI.Commands.Structures;

namespace Xarial.XCad.UI
{
    public interface IXPopupWindow<TWindow>
    {
        TWindow Control { get; }
        bool? ShowDialog();
    }
}

namespace Xarial.XCad.UI.Commands.Structures
{
    public class CommandState
    {
        public bool Enabled { get; set; }
    }
}

namespace Xarial.XCad.UI.Commands.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class CommandSpacerAttribute : Attribute
    {
    }
}

namespace Xarial.XCad.UI.PropertyPage
{
    public interface IXPropertyPage<TDataModel>
    {
        void Show(TDataModel model);
    }
}

namespace Xarial.XCad.UI.PropertyPage.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CustomControlAttribute : Attribute
    {
        public CustomControlAttribute(Type controlType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class HelpAttribute : Attribute
    {
        public HelpAttribute(string helpLink, string whatsNewLink = "")
        {
        }
    }
}

namespace Xarial.XCad.SolidWorks.UI.PropertyPage
{
    public abstract class SwPropertyManagerPageHandler
    {
    }

    internal class SwPropertyManagerPage<TDataModel> : Xarial.XCad.UI.PropertyPage.IXPropertyPage<TDataModel>
    {
        /// <summary>
        /// The body is empty, so nothing is shown and the model is left as it is, whereas xCAD
        /// opens the page in the host's property manager.
        /// </summary>
        public void Show(TDataModel model)
        {
        }
    }

    internal class SwPopupWindow<TWindow> : Xarial.XCad.UI.IXPopupWindow<TWindow>
    {
        public SwPopupWindow(TWindow control)
        {
            Control = control;
        }

        public TWindow Control { get; }

        /// <summary>
        /// Returns true at once without showing the window, whereas in xCAD the call shows the
        /// window modally and returns the user's result.
        /// </summary>
        public bool? ShowDialog() => true;
    }
}

namespace Xarial.XCad.SolidWorks.UI.Commands
{
    public delegate void CommandEnumClickDelegate<TCmdEnum>(TCmdEnum spec) where TCmdEnum : Enum;

    public delegate void CommandStateDelegate<TCmdEnum>(TCmdEnum spec, CommandState state) where TCmdEnum : Enum;

    /// <summary>
    /// A registered command group or context menu, as the host sees it.
    /// </summary>
    public interface ISwCommandGroup
    {
        Type CommandsType { get; }
        bool IsContextMenu { get; }
        void Click(Enum spec);
        CommandState ResolveState(Enum spec);
    }

    public class SwCommandGroup<TCmdEnum> : ISwCommandGroup where TCmdEnum : Enum
    {
        internal SwCommandGroup(bool isContextMenu)
        {
            IsContextMenu = isContextMenu;
        }

        public event CommandEnumClickDelegate<TCmdEnum> CommandClick;
        public event CommandStateDelegate<TCmdEnum> CommandStateResolve;

        public Type CommandsType => typeof(TCmdEnum);
        public bool IsContextMenu { get; }

        public void Click(Enum spec) => CommandClick?.Invoke((TCmdEnum)spec);

        public CommandState ResolveState(Enum spec)
        {
            var state = new CommandState { Enabled = true };
            CommandStateResolve?.Invoke((TCmdEnum)spec, state);
            return state;
        }
    }

    public class SwCommandManager
    {
        public List<ISwCommandGroup> Groups { get; } = new List<ISwCommandGroup>();

        public SwCommandGroup<TCmdEnum> AddCommandGroup<TCmdEnum>() where TCmdEnum : Enum => Add<TCmdEnum>(false);

        public SwCommandGroup<TCmdEnum> AddContextMenu<TCmdEnum>() where TCmdEnum : Enum => Add<TCmdEnum>(true);

        private SwCommandGroup<TCmdEnum> Add<TCmdEnum>(bool isContextMenu) where TCmdEnum : Enum
        {
            var group = new SwCommandGroup<TCmdEnum>(isContextMenu);
            Groups.Add(group);
            return group;
        }
    }
}
