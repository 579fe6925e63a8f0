/*
 * Runs one operation across the annotations in a selection list, such as clearing selection,
 * setting attributes, moving, resizing, aligning, centering, attaching, drawing or painting. Most
 * methods loop over the base list and forward their arguments to the same AnnotationObject call
 * for each item; the list itself keeps no state beyond its items.
 */
namespace ChartFX.WinForms.Annotation
{
    using ChartFX.WinForms;
    using ChartFX.WinForms.Internal;
    using SysaVo.WinForms.Internal;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Security;

    public class SelectionList : AnnotationListBase
    {
        public SelectionList(Annotations annotations) : base(annotations)
        {
        }
        internal void ResetAllItems()
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                annotation.ResetSelected(true);
            }
        }


        /// <summary>
        /// Reads only item 0, so when several annotations are held, the value reported is the first
        /// item's, even if the others differ.
        /// </summary>
        internal object GetFirstAttribute(StdAttr attribute, int index)
        {
            return this[0].GetAttribute(attribute, index);
        }

        internal void SetAttributeOnAll(StdAttr attribute, int index, object value)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                annotation.SetAttribute(attribute, index, value);
            }
        }

        internal void AssignExternalUIObject(IHitTestElement element)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                annotation.ExternalUIObject = element;
            }
        }

        internal Rectangle GetVisibleBounds()
        {
            // The union starts from Rectangle.Empty and adopts the first visible non-empty bounds
            // directly. Example: visible bounds (0,0,10,10) and (20,5,10,10) give (0,0,30,15). If
            // no item is visible, the result stays empty.
            Rectangle empty = Rectangle.Empty;
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                if (annotation.Visible)
                {
                    Rectangle bounds = annotation.Bounds;
                    empty = empty.IsEmpty ? bounds : Rectangle.Union(empty, bounds);
                }
            }
            return empty;
        }

        internal void ApplyFlagsToAll(int x, int y, bool firstFlag, bool secondFlag)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                // Each annotation is moved by the same x and y offset, so their positions relative
                // to each other are kept.
                annotation.MoveBy(x, y, firstFlag, secondFlag);
            }
        }

        internal void DrawAll(IGraphicsEx graphics)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                annotation.Draw(graphics);
            }
        }

        internal void PaintAll(IGraphicsEx graphics)
        {
            // A SecurityException is swallowed here, so painting simply stops at the failing
            // annotation and the later ones are left unpainted.
            try
            {
                foreach (AnnotationObject annotation in (AnnotationListBase) this)
                {
                    annotation.PaintChildren(graphics);
                }
            }
            catch (SecurityException)
            {
            }
        }

        internal void UpdateAllWithValue(bool flag, int value)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                annotation.AlignEdge(flag, value);
            }
        }

        internal void SetLocationAll(bool flag, Point location)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                annotation.SetCenter(flag, location);
            }
        }

        internal void HitTestAll(int x, int y, bool flag, HitFlag hitFlags)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                // Each annotation is resized with the same offsets and hit flags; the final false
                // argument is fixed for every item.
                annotation.ResizeBy(x, y, flag, hitFlags, false);
            }
        }

        internal void AttachAll(AttachMode mode)
        {
            foreach (AnnotationObject annotation in (AnnotationListBase) this)
            {
                annotation.Attach(mode);
            }
        }
    }
}
