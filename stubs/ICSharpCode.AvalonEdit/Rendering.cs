// Stand-in for AvalonEdit's rendering hooks: element generators and line colorizers are held by the text view;
// the plain text box does not draw them.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public interface IVisualLineTransformer
    {
    }

    public class TextView
    {
        public IList<VisualLineElementGenerator> ElementGenerators { get; } = new List<VisualLineElementGenerator>();

        public IList<IVisualLineTransformer> LineTransformers { get; } = new List<IVisualLineTransformer>();
    }

    public class VisualLine
    {
        public DocumentLine LastDocumentLine { get; set; }
    }

    public interface ITextRunConstructionContext
    {
        TextDocument Document { get; }
        VisualLine VisualLine { get; }
    }

    public class VisualLineElementTextRunProperties
    {
        public Typeface Typeface { get; private set; } = new Typeface("Consolas");

        public Brush ForegroundBrush { get; private set; }

        public void SetTypeface(Typeface typeface) => Typeface = typeface;

        public void SetForegroundBrush(Brush brush) => ForegroundBrush = brush;
    }

    public abstract class VisualLineElement
    {
        protected VisualLineElement(int visualLength, int documentLength)
        {
            VisualLength = visualLength;
            DocumentLength = documentLength;
        }

        public int VisualLength { get; }

        public int DocumentLength { get; }

        public VisualLineElementTextRunProperties TextRunProperties { get; } = new VisualLineElementTextRunProperties();
    }

    public class InlineObjectElement : VisualLineElement
    {
        public InlineObjectElement(int documentLength, UIElement element) : base(1, documentLength)
        {
            Element = element;
        }

        public UIElement Element { get; }
    }

    public abstract class VisualLineElementGenerator
    {
        /// <summary>
        /// Never set here, so always null. The library sets it for each visual line it builds.
        /// </summary>
        protected ITextRunConstructionContext CurrentContext { get; private set; }

        public abstract int GetFirstInterestedOffset(int startOffset);

        public abstract VisualLineElement ConstructElement(int offset);
    }

    public abstract class DocumentColorizingTransformer : IVisualLineTransformer
    {
        /// <summary>
        /// Likewise never set here, so always null.
        /// </summary>
        protected ITextRunConstructionContext CurrentContext { get; private set; }

        protected abstract void ColorizeLine(DocumentLine line);

        /// <summary>
        /// Does nothing here. The library runs the action on each element of the visual line within
        /// the offsets.
        /// </summary>
        protected void ChangeLinePart(int startOffset, int endOffset, Action<VisualLineElement> action)
        {
        }
    }
}
