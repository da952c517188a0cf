/*
 * Defines event argument types that carry an old and a new zoom or position value. Each also has a
 * public IsHandled flag, which starts as false and which handlers can set.
 */
using System;

namespace ZALLELOR.Map
{
    internal class ZoomChangedEventArgs : EventArgs
    {
        public bool IsHandled = false;
        public double OldZoom;
        public double NewZoom;

        public ZoomChangedEventArgs(double dOldZoom, double dNewZoom)
        {
            OldZoom = dOldZoom;
            NewZoom = dNewZoom;
        }
    }
    internal class PositionChangedEventArgs : EventArgs
    {
        public bool IsHandled = false;
        public double OldPosition;
        public double NewPosition;

        public PositionChangedEventArgs(double dOldPosition, double dNewPosition)
        {
            OldPosition = dOldPosition;
            NewPosition = dNewPosition;
        }
    }
}
