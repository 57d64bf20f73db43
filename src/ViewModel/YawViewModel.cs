/*
 * Supplies the yaw page with a fixed list of labelled display points for the yaw system. The
 * points cover program and state, limit switches, clockwise and counter-clockwise drive with relay
 * feedback, brakes, nacelle angles, sensors and countdowns. Every point starts with an empty value
 * and unit. Anything shown comes from whoever fills them in after the list is handed out.
 */
using Zaltetec.Monitoring.View.Provider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// Adds only YawPoints to what HWViewModelBase provides; with no constructor declared here, the
    /// base class must offer an accessible parameterless one.
    /// </summary>
    public class YawViewModel : HWViewModelBase
    {
        /// <summary>
        /// The getter builds a new list on every read, 22 points in insertion order, so values
        /// written into one returned collection are gone on the next read and two reads never share
        /// point objects.
        /// </summary>
        public ObservableCollection<HWChannel.ParaPointBase> YawPoints
        {
            get
            {
                try
                {
                    // Gaps in the variable names, from point13 to point20 and from point25 to
                    // point30, leave no gaps in the list: point20 sits at index 13 and point30 at
                    // index 19.
                    List<HWChannel.ParaPointBase> ls = new List<HWChannel.ParaPointBase>();
                    // First block: program, state and automatic-mode readouts.
                    HWChannel.ParaPointBase point1 = new HWChannel.ParaPointBase { PointName = "当前偏航程序", PointValue = "", PointUnit = "" };
                    ls.Add(point1);
                    HWChannel.ParaPointBase point2 = new HWChannel.ParaPointBase { PointName = "当前偏航状态", PointValue = "", PointUnit = "" };
                    ls.Add(point2);
                    HWChannel.ParaPointBase point3 = new HWChannel.ParaPointBase { PointName = "偏航自动模式", PointValue = "", PointUnit = "" };
                    ls.Add(point3);

                    // Untwist limit switches, clockwise and counter-clockwise drive commands with
                    // their relay feedback, the supply loop feedback and three kinds of brake.
                    HWChannel.ParaPointBase point4 = new HWChannel.ParaPointBase { PointName = "顺时针解缆限位开关", PointValue = "", PointUnit = "" };
                    ls.Add(point4);
                    HWChannel.ParaPointBase point5 = new HWChannel.ParaPointBase { PointName = "逆时针解缆限位开关", PointValue = "", PointUnit = "" };
                    ls.Add(point5);
                    HWChannel.ParaPointBase point6 = new HWChannel.ParaPointBase { PointName = "顺时针偏航", PointValue = "", PointUnit = "" };
                    ls.Add(point6);
                    HWChannel.ParaPointBase point7 = new HWChannel.ParaPointBase { PointName = "顺时针偏航继电器反馈", PointValue = "", PointUnit = "" };
                    ls.Add(point7);
                    HWChannel.ParaPointBase point8 = new HWChannel.ParaPointBase { PointName = "逆时针偏航", PointValue = "", PointUnit = "" };
                    ls.Add(point8);
                    HWChannel.ParaPointBase point9 = new HWChannel.ParaPointBase { PointName = "逆时针偏航继电器反馈", PointValue = "", PointUnit = "" };
                    ls.Add(point9);
                    HWChannel.ParaPointBase point10 = new HWChannel.ParaPointBase { PointName = "偏航系统供电回路反馈", PointValue = "", PointUnit = "" };
                    ls.Add(point10);
                    HWChannel.ParaPointBase point11 = new HWChannel.ParaPointBase { PointName = "偏航半压制动", PointValue = "", PointUnit = "" };
                    ls.Add(point11);
                    HWChannel.ParaPointBase point12 = new HWChannel.ParaPointBase { PointName = "偏航全压制动", PointValue = "", PointUnit = "" };
                    ls.Add(point12);
                    HWChannel.ParaPointBase point13 = new HWChannel.ParaPointBase { PointName = "偏航电磁制动", PointValue = "", PointUnit = "" };
                    ls.Add(point13);

                    // Second block: nacelle angle against north and against the wind, yaw sensors
                    // A and B, the untwist sensor and the untwist angle.
                    HWChannel.ParaPointBase point20 = new HWChannel.ParaPointBase { PointName = "机舱相对正北角度", PointValue = "", PointUnit = "" };
                    ls.Add(point20);
                    HWChannel.ParaPointBase point21 = new HWChannel.ParaPointBase { PointName = "机舱相对风向角度", PointValue = "", PointUnit = "" };
                    ls.Add(point21);
                    HWChannel.ParaPointBase point22 = new HWChannel.ParaPointBase { PointName = "偏航传感器A", PointValue = "", PointUnit = "" };
                    ls.Add(point22);
                    HWChannel.ParaPointBase point23 = new HWChannel.ParaPointBase { PointName = "偏航传感器B", PointValue = "", PointUnit = "" };
                    ls.Add(point23);
                    HWChannel.ParaPointBase point24 = new HWChannel.ParaPointBase { PointName = "解缆传感器", PointValue = "", PointUnit = "" };
                    ls.Add(point24);
                    HWChannel.ParaPointBase point25 = new HWChannel.ParaPointBase { PointName = "解缆角度", PointValue = "", PointUnit = "" };
                    ls.Add(point25);
                    
                    // Third block, at indices 19 to 21: program mode and the countdowns for each
                    // direction.
                    HWChannel.ParaPointBase point30 = new HWChannel.ParaPointBase { PointName = "偏航程序模式", PointValue = "", PointUnit = "" };
                    ls.Add(point30);
                    HWChannel.ParaPointBase point31 = new HWChannel.ParaPointBase { PointName = "顺时针偏航倒计时", PointValue = "", PointUnit = "" };
                    ls.Add(point31);
                    HWChannel.ParaPointBase point32 = new HWChannel.ParaPointBase { PointName = "逆时针偏航倒计时", PointValue = "", PointUnit = "" };
                    ls.Add(point32);

                    // The collection copies the list's items into its own storage, so later
                    // changes to ls would not reach it.
                    return new ObservableCollection<HWChannel.ParaPointBase>(ls);
                }
                catch (Exception)
                {
                    // Any exception while building yields null rather than an empty collection, so
                    // bindings or callers must cope with a null list.
                    return null;
                }
            }
        }
    }
}
