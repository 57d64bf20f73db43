using System;
using System.Windows;

namespace Zaltetec.Monitoring.View.Controls
{
    public static class Utils
    {        
        /// <summary>
        /// 根据角angle及半径radius计算横纵坐标
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        public static Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // convert to radians
            double angleInRadians = 0.017453292519943295 * (angle - 90);

            double x = radius * Math.Cos(angleInRadians);
            // In screen coordinates y grows downward, so angles increase clockwise.
            double y = radius * Math.Sin(angleInRadians);

            return new Point(x, y);
        }

        /// <summary>
        /// 偏移
        /// </summary>
        /// <param name="point"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        public static Point Offset(this Point point, double X, double Y)
        {
            return new Point(point.X + X, point.Y + Y);
        }
    }
}
