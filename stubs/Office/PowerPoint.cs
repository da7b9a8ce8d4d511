// Stand-in for the PowerPoint interop (Microsoft.Office.Interop.PowerPoint) and Microsoft.Office.Core:
// plain objects with only the members the add-in calls. Nothing is shown, pasted or drawn; slides
// and shapes are only counted and kept, so the add-in's code can run against them.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal = 1
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public delegate void WindowEventHandler(Presentation Pres, DocumentWindow Wn);

    public delegate void PresentationBeforeCloseEventHandler(Presentation Pres, ref bool Cancel);

    public enum PpAlertLevel
    {
        ppAlertsNone = 1,
        ppAlertsAll = 2
    }

    public enum PpViewType
    {
        ppViewNormal = 9
    }

    public enum PpPasteDataType
    {
        ppPasteRTF = 6,
        ppPasteHTML = 8,
        ppPasteOLEObject = 10
    }

    public enum PpSelectionType
    {
        ppSelectionNone = 0,
        ppSelectionText = 3
    }

    public class Application
    {
        /// <summary>
        /// Nothing raises these three events here; PowerPoint raises them as windows gain or lose
        /// focus and before a presentation closes.
        /// </summary>
        public event WindowEventHandler WindowActivate;
        public event WindowEventHandler WindowDeactivate;
        public event PresentationBeforeCloseEventHandler PresentationBeforeClose;

        public DocumentWindow ActiveWindow { get; set; }
        public List<DocumentWindow> Windows { get; } = new List<DocumentWindow>();
        /// <summary>
        /// Null when there is no active window; PowerPoint instead throws when no presentation is
        /// open.
        /// </summary>
        public Presentation ActivePresentation => ActiveWindow?.Presentation;
        public PpAlertLevel DisplayAlerts { get; set; } = PpAlertLevel.ppAlertsAll;
        public float Left { get; set; }
        public float Width { get; set; } = 1024;

        public void Activate()
        {
        }
    }

    public class DocumentWindow
    {
        public DocumentWindow(Presentation presentation)
        {
            Presentation = presentation;
            View = new View(presentation);
        }

        public Presentation Presentation { get; }
        public MsoTriState Active { get; set; } = MsoTriState.msoTrue;
        public View View { get; }
        public PpViewType ViewType { get; set; } = PpViewType.ppViewNormal;
        public Selection Selection { get; } = new Selection();
    }

    public class Presentation
    {
        public Presentation()
        {
            Slides.AddSlide(1, new CustomLayout());
        }

        public Slides Slides { get; } = new Slides();
    }

    /// <summary>
    /// The slides of a presentation; SlideIndex is 1-based, as in PowerPoint.
    /// </summary>
    public class Slides : IEnumerable
    {
        private readonly List<Slide> _slides = new List<Slide>();

        public Slide this[int index] => _slides[index - 1];

        public Slide AddSlide(int index, CustomLayout customLayout)
        {
            var slide = new Slide(this, customLayout);
            _slides.Insert(index - 1, slide);
            return slide;
        }

        internal int IndexOf(Slide slide) => _slides.IndexOf(slide) + 1;

        public IEnumerator GetEnumerator() => _slides.GetEnumerator();
    }

    public class CustomLayout
    {
    }

    public class Slide
    {
        private readonly Slides _slides;

        public Slide(Slides slides, CustomLayout customLayout)
        {
            _slides = slides;
            CustomLayout = customLayout;
        }

        public int SlideIndex => _slides.IndexOf(this);
        public CustomLayout CustomLayout { get; }
        public Shapes Shapes { get; } = new Shapes();
    }

    public class Shapes : List<Shape>
    {
        /// <summary>
        /// The file, link and position arguments are ignored and no picture is loaded; PowerPoint
        /// reads the image from FileName and places it at Left and Top.
        /// </summary>
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top)
        {
            var shape = new Shape();
            Add(shape);
            return shape;
        }

        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height)
        {
            var shape = new Shape();
            Add(shape);
            return shape;
        }
    }

    public class Shape
    {
        public void Select(MsoTriState Replace)
        {
        }
    }

    public class View
    {
        private readonly Presentation _presentation;

        public View(Presentation presentation)
        {
            _presentation = presentation;
            Slide = presentation.Slides[1];
        }

        public Slide Slide { get; private set; }

        public void GotoSlide(int Index)
        {
            Slide = _presentation.Slides[Index];
        }

        /// <summary>
        /// Pastes nothing here, unlike PowerPoint, which pastes the clipboard into the view in the
        /// given format.
        /// </summary>
        public void PasteSpecial(PpPasteDataType DataType)
        {
        }
    }

    public class Selection
    {
        public PpSelectionType Type { get; set; } = PpSelectionType.ppSelectionNone;
        public TextRange TextRange { get; } = new TextRange();
    }

    public class TextRange
    {
        public string Text { get; set; } = "";

        public TextRange InsertAfter(string NewText)
        {
            Text += NewText;
            return this;
        }
    }
}
