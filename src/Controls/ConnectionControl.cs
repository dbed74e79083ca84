/*
 * Lets the user drag the straight segments of a diagram connection whose data context is a
 * DiagramConnectionViewModel. Hovering picks a mode by setting the cursor: SizeWE near a vertical
 * segment, SizeNS near a horizontal one, Arrow elsewhere. A press while a resize cursor shows
 * captures the mouse. Moving with the left button held then asks the view model to move that
 * segment, and releasing the button ends the capture. The cursor is the shared state, so the move
 * branch reads it to know which kind of segment is being dragged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tumbleweed.ViewModels;

namespace Tumbleweed.Controls
{
    internal class ConnectionControl : Control
    {
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (!IsMouseCaptured)
            {
                if (Cursor == Cursors.SizeWE || Cursor == Cursors.SizeNS)
                {
                    CaptureMouse();
                }
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Cursor = Cursors.Arrow;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            
            if (DataContext is DiagramConnectionViewModel dataContext)
            {
                Point mousePosition = e.GetPosition(this);
                // A negative result counts as no segment, and a hit needs the pointer within 2
                // units. For example, a vertical segment at x = 100 matches a pointer at 101.5 but
                // not one at 102. The vertical test runs first, so near a corner SizeWE wins.
                double x = dataContext.FindVerticalSegmentAbscissa(mousePosition);
                double y = dataContext.FindHorizontalSegmentOrdinate(mousePosition);
                // While a segment is dragged, the cursor (and so the direction) stays as it is.
                if (!IsMouseCaptured && x >= 0 && Math.Abs(x - mousePosition.X) < 2)
                {
                    Cursor = Cursors.SizeWE;
                }
                else if (!IsMouseCaptured && y >= 0 && Math.Abs(y - mousePosition.Y) < 2)
                {
                    Cursor = Cursors.SizeNS;
                }
                else if (!IsMouseCaptured)
                {
                    // Away from a segment the next press moves nothing.
                    Cursor = Cursors.Arrow;
                }

                // The segment coordinate is found again from the current pointer position on every
                // move, and it is passed along with that position.
                if (e.LeftButton == MouseButtonState.Pressed && IsMouseCaptured && Cursor == Cursors.SizeWE)
                {
                    dataContext.MoveVerticalSegmentToPoint(x, mousePosition);
                }
                else if (e.LeftButton == MouseButtonState.Pressed && IsMouseCaptured && Cursor == Cursors.SizeNS)
                {
                    dataContext.MoveHorizontalSegmentToPoint(y, mousePosition);
                }
            }
        }
    }
}
