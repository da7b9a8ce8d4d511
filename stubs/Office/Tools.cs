// Stand-in for the VSTO runtime (Microsoft.Office.Tools, Microsoft.Office.Tools.Ribbon and
// Microsoft.VisualStudio.Tools.Applications.Runtime): the add-in base class with its start-up and
// shut-down sequence, task panes and ribbon controls, with only the members the add-in calls. The
// Office host that would load the add-in, show its panes and draw its ribbon is not rebuilt: a host
// calls Initialize, InitializeDataBindings and FinishInitialization, later OnShutdown.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
        }
    }

    /// <summary>
    /// The host's cache of data members; this stand-in host keeps none.
    /// </summary>
    public interface IDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

namespace Microsoft.Office.Tools
{
    using Microsoft.VisualStudio.Tools.Applications.Runtime;

    public class Factory
    {
        private readonly RibbonFactory _ribbonFactory = new RibbonFactory();

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object container, string identifier, string name, object hostItem)
        {
            return new CustomTaskPaneCollection();
        }

        public RibbonFactory GetRibbonFactory()
        {
            return _ribbonFactory;
        }
    }

    public abstract class AddInBase
    {
        private readonly IServiceProvider _serviceProvider;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected IDataHost DataHost => null;

        /// <summary>
        /// The host object of the given type, as the host's service provider hands it out.
        /// </summary>
        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            return (T)_serviceProvider?.GetService(type);
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        protected void BeginInit()
        {
        }

        protected void EndInit()
        {
        }
    }

    public class CustomTaskPaneCollection : List<CustomTaskPane>, IDisposable
    {
        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var taskPane = new CustomTaskPane(control, title, window);
            Add(taskPane);
            return taskPane;
        }

        public new bool Remove(CustomTaskPane taskPane)
        {
            return base.Remove(taskPane);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
            ForEach(taskPane => taskPane.Dispose());
            Clear();
        }
    }

    public class CustomTaskPane : IDisposable
    {
        private bool _visible;

        public CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public event EventHandler VisibleChanged;

        public UserControl Control { get; }
        public string Title { get; }
        public object Window { get; }
        /// <summary>
        /// Only stored here; a VSTO pane's Width resizes the docked pane in the Office window.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Only a flag here: setting it shows or hides nothing, and VisibleChanged fires only when
        /// this setter changes the value. A VSTO task pane shows or hides in the Office window and
        /// also raises VisibleChanged when the user closes it.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    VisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose()
        {
            Control.Dispose();
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonToggleButton CreateRibbonToggleButton() => new RibbonToggleButton();
        public RibbonSplitButton CreateRibbonSplitButton() => new RibbonSplitButton();
    }

    public abstract class RibbonBase
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
        public string RibbonType { get; set; }
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    /// <summary>
    /// The add-in's ribbons; this stand-in creates each ribbon on first use, where the Office host
    /// would create them as it loads the add-in.
    /// </summary>
    public abstract class RibbonCollectionBase
    {
        private readonly Dictionary<Type, RibbonBase> _ribbons = new Dictionary<Type, RibbonBase>();

        protected RibbonCollectionBase(RibbonFactory factory)
        {
        }

        protected T GetRibbon<T>() where T : RibbonBase, new()
        {
            if (!_ribbons.TryGetValue(typeof(T), out var ribbon))
            {
                ribbon = new T();
                _ribbons.Add(typeof(T), ribbon);
            }
            return (T)ribbon;
        }
    }

    public class RibbonControl
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string ScreenTip { get; set; }
    }

    public class RibbonTab : RibbonControl
    {
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonControl
    {
        public List<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonButton : RibbonControl
    {
        public bool Visible { get; set; } = true;
        public event RibbonControlEventHandler Click;
    }

    public class RibbonToggleButton : RibbonButton
    {
        public bool Checked { get; set; }
    }

    public class RibbonSplitButton : RibbonButton
    {
        public List<RibbonControl> Items { get; } = new List<RibbonControl>();
    }
}
