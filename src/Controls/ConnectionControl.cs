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
                double x = dataContext.FindVerticalSegmentAbscissa(mousePosition);
                if (x >= 0 && Math.Abs(x - mousePosition.X) < 2)
                {
                    Cursor = Cursors.SizeWE;
                }

                if (e.LeftButton == MouseButtonState.Pressed && IsMouseCaptured && Cursor == Cursors.SizeWE)
                {
                    dataContext.MoveVerticalSegmentToPoint(x, mousePosition);
                }
            }
        }
    }
}
