// Stand-in for the xCAD framework's SolidWorks add-in base (Xarial.XCad.SolidWorks, not served):
// the host connects the add-in to a SldWorks through ConnectToSW, the add-in builds itself in
// OnConnect and registers its commands, pages and popup windows through the members below.
using System;
using SolidWorks.Interop.sldworks;
using Xarial.XCad.SolidWorks.UI.Commands;
using Xarial.XCad.SolidWorks.UI.PropertyPage;
using Xarial.XCad.UI;
using Xarial.XCad.UI.PropertyPage;

namespace Xarial.XCad.SolidWorks
{
    public interface ISwApplication
    {
        ISldWorks Sw { get; }
        void ShowMessageBox(string msg);
    }

    public abstract class SwAddInEx
    {
        public ISwApplication Application { get; private set; }

        public SwCommandManager CommandManager { get; private set; }

        public static void RegisterFunction(Type t)
        {
        }

        public static void UnregisterFunction(Type t)
        {
        }

        /// <summary>
        /// Called by the host when it loads the add-in.
        /// </summary>
        public bool ConnectToSW(object thisSw, int cookie)
        {
            Application = new SwApplication((ISldWorks)thisSw);
            CommandManager = new SwCommandManager();
            OnConnect();
            return true;
        }

        /// <summary>
        /// Called by the host when it unloads the add-in.
        /// </summary>
        public bool DisconnectFromSW()
        {
            OnDisconnect();
            CommandManager = null;
            return true;
        }

        public virtual void OnConnect()
        {
        }

        public virtual void OnDisconnect()
        {
        }

        public IXPropertyPage<TData> CreatePage<TData>() => new SwPropertyManagerPage<TData>();

        public IXPopupWindow<TWindow> CreatePopupWindow<TWindow>(TWindow window) => new SwPopupWindow<TWindow>(window);

        private class SwApplication : ISwApplication
        {
            public SwApplication(ISldWorks sw)
            {
                Sw = sw;
            }

            public ISldWorks Sw { get; }

            public void ShowMessageBox(string msg) => Sw.SendMsgToUser(msg);
        }
    }
}
