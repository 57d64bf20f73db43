/*
 * Builds the rows of named parameter points that a pitch (blade) controller view binds to: one
 * list for the pitch system as a whole and one list for each of blades 1 to 3. Each property
 * getter builds its list from scratch on every read. It creates new ParaPointBase objects with a
 * name, a value and a unit, then wraps them in an ObservableCollection. No state is kept between
 * reads, so a value written into a returned point is not carried into the points that the next
 * read returns. The three blade lists share one twenty-entry layout and differ only in the blade
 * number inside their names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Zaltetec.Monitoring.View.Model;
using Visifire.Charts;
using System.Collections.Concurrent;
using Zaltetec.Monitoring.Controls;
using Zaltetec.Monitoring.View.HWChannel;

namespace Zaltetec.Monitoring.View.ViewModel
{
    /// <summary>
    /// View model for the pitch controller page. It inherits HWViewModelBase and adds only
    /// read-only point lists, with no fields of its own, so every list below is computed rather
    /// than stored.
    /// </summary>
    public class BladeControllerViewModel : HWViewModelBase
    {
        #region points
        #region BladeBasePoints
        /// <summary>
        /// Eight points for the whole pitch system, in display order: current mode, speed limit,
        /// angle setpoint, Modbus drive control, communication information, and three battery-test
        /// entries (last 2/3 test time, request signal and fault). The angle setpoint is the only
        /// one with a unit, degrees.
        /// </summary>
        public ObservableCollection<ParaPointBase> BladeBasePoints
        {
            get
            {
                // Any exception while building the list makes the getter return null instead of
                // throwing, so a binding receives no collection rather than an error.
                try
                {
                    List<ParaPointBase> lstPoints = new List<ParaPointBase>();

                    // The mode point is the only point in this class created with preset text
                    // (正常); all the others start with no value text.
                    ParaPointBase pp_1 = new ParaPointBase() { PointName = "变桨当前模式", PointValue = "正常", PointUnit = "" };
                    lstPoints.Add(pp_1);
                    ParaPointBase pp_2 = new ParaPointBase() { PointName = "变桨速度限值", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_2);
                    ParaPointBase pp_3 = new ParaPointBase() { PointName = "变桨角度设定值", PointValue = "", PointUnit = "°" };
                    lstPoints.Add(pp_3);
                    ParaPointBase pp_4 = new ParaPointBase() { PointName = "Modbus驱动器控制", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_4);
                    ParaPointBase pp_5 = new ParaPointBase() { PointName = "通讯信息", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_5);
                    ParaPointBase pp_6 = new ParaPointBase() { PointName = "上一次电池测试2/3时间", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_6);
                    ParaPointBase pp_7 = new ParaPointBase() { PointName = "电池测试请求信号", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_7);
                    ParaPointBase pp_8 = new ParaPointBase() { PointName = "电池测试故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_8);

                    // The ObservableCollection copies the items from the temporary list, so that
                    // list is never shared with the caller. Each read yields a new collection
                    // instance, which means a bound view only sees new point objects when it
                    // re-reads the property.
                    return new ObservableCollection<ParaPointBase>(lstPoints);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion
        #region Blade1Points
        /// <summary>
        /// Twenty points for blade 1. They cover the blade angle in degrees, blade fault and alarm,
        /// the MDS communication flag and its request, received, lost, CRC and structure-fault
        /// counters. They then list the pitch drive's software version, mode, safe-speed cut-out
        /// flag, fault, alarm, motor, brake, battery and process states, hub maintenance enable,
        /// and last battery-test voltage.
        /// </summary>
        public ObservableCollection<ParaPointBase> Blade1Points
        {
            get
            {
                try
                {
                    // Order of the Add calls below fixes each point's row position, so anything
                    // that locates a point by index depends on this sequence staying as written.
                    List<ParaPointBase> lstPoints = new List<ParaPointBase>();

                    // The angle is the only entry in this list with a unit; every counter and
                    // state entry has an empty unit.
                    ParaPointBase pp_1 = new ParaPointBase() { PointName = "1号桨叶角度", PointValue = "", PointUnit = "°" };
                    lstPoints.Add(pp_1);
                    ParaPointBase pp_2 = new ParaPointBase() { PointName = "1号桨叶当前故障", PointValue = "", PointUnit = ""};
                    lstPoints.Add(pp_2);
                    ParaPointBase pp_3 = new ParaPointBase() { PointName = "1号桨叶当前报警", PointValue = "", PointUnit = ""};
                    lstPoints.Add(pp_3);
                    ParaPointBase pp_4 = new ParaPointBase() { PointName = "1号桨叶MDS通讯OK", PointValue = "", PointUnit = ""};
                    lstPoints.Add(pp_4);
                    ParaPointBase pp_5 = new ParaPointBase() { PointName = "MDS1读取的请求数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_5);
                    ParaPointBase pp_6 = new ParaPointBase() { PointName = "MDS1收到的响应数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_6);
                    ParaPointBase pp_7 = new ParaPointBase() { PointName = "MDS1丢失的响应数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_7);
                    // This name carries no blade or MDS number, so it reads the same in all three
                    // blade lists. Only the list it sits in tells which blade it belongs to.
                    ParaPointBase pp_8 = new ParaPointBase() { PointName = "CRC故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_8);
                    ParaPointBase pp_9 = new ParaPointBase() { PointName = "MDS1结构故障数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_9);
                    ParaPointBase pp_10 = new ParaPointBase() { PointName = "变桨1软件版本", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_10);
                    ParaPointBase pp_11 = new ParaPointBase() { PointName = "变桨1当前模式", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_11);
                    ParaPointBase pp_12 = new ParaPointBase() { PointName = "变桨1以安全速度切出", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_12);
                    ParaPointBase pp_13 = new ParaPointBase() { PointName = "变桨1当前故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_13);
                    ParaPointBase pp_14 = new ParaPointBase() { PointName = "变桨1当前报警", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_14);
                    ParaPointBase pp_15 = new ParaPointBase() { PointName = "变桨1电机状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_15);
                    ParaPointBase pp_16 = new ParaPointBase() { PointName = "变桨1制动状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_16);
                    ParaPointBase pp_17 = new ParaPointBase() { PointName = "变桨1电池状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_17);
                    ParaPointBase pp_18 = new ParaPointBase() { PointName = "变桨1进程状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_18);
                    ParaPointBase pp_19 = new ParaPointBase() { PointName = "变桨1轮毂维护使能", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_19);
                    // Last entry of the per-blade layout, giving a count of twenty. Each of the
                    // three blade lists ends with the same entry for its own blade.
                    ParaPointBase pp_20 = new ParaPointBase() { PointName = "1号桨叶上一次电池测试电压", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_20);

                    // Same copy-into-new-collection step as the base list, so repeated reads
                    // return separate collections holding separate point objects.
                    return new ObservableCollection<ParaPointBase>(lstPoints);
                }
                catch (Exception)
                {
                    // Failure yields null for this blade only; the other lists are built by their
                    // own getters and are unaffected.
                    return null;
                }
            }
        }
        #endregion
        #region Blade2Points
        /// <summary>
        /// Same twenty-entry layout as Blade1Points, with each numbered name changed to blade 2 and
        /// MDS2. Keep the three blade lists in step when adding, removing or reordering points,
        /// since they are written out separately rather than generated from one template.
        /// </summary>
        public ObservableCollection<ParaPointBase> Blade2Points
        {
            get
            {
                try
                {
                    List<ParaPointBase> lstPoints = new List<ParaPointBase>();

                    ParaPointBase pp_1 = new ParaPointBase() { PointName = "2号桨叶角度", PointValue = "", PointUnit = "°" };
                    lstPoints.Add(pp_1);
                    ParaPointBase pp_2 = new ParaPointBase() { PointName = "2号桨叶当前故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_2);
                    ParaPointBase pp_3 = new ParaPointBase() { PointName = "2号桨叶当前报警", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_3);
                    ParaPointBase pp_4 = new ParaPointBase() { PointName = "2号桨叶MDS通讯OK", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_4);
                    ParaPointBase pp_5 = new ParaPointBase() { PointName = "MDS2读取的请求数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_5);
                    ParaPointBase pp_6 = new ParaPointBase() { PointName = "MDS2收到的响应数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_6);
                    ParaPointBase pp_7 = new ParaPointBase() { PointName = "MDS2丢失的响应数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_7);
                    // Identical name to the CRC entry in the other blade lists. A lookup by name
                    // alone cannot tell the three apart.
                    ParaPointBase pp_8 = new ParaPointBase() { PointName = "CRC故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_8);
                    ParaPointBase pp_9 = new ParaPointBase() { PointName = "MDS2结构故障数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_9);
                    ParaPointBase pp_10 = new ParaPointBase() { PointName = "变桨2软件版本", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_10);
                    ParaPointBase pp_11 = new ParaPointBase() { PointName = "变桨2当前模式", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_11);
                    ParaPointBase pp_12 = new ParaPointBase() { PointName = "变桨2以安全速度切出", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_12);
                    ParaPointBase pp_13 = new ParaPointBase() { PointName = "变桨2当前故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_13);
                    ParaPointBase pp_14 = new ParaPointBase() { PointName = "变桨2当前报警", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_14);
                    ParaPointBase pp_15 = new ParaPointBase() { PointName = "变桨2电机状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_15);
                    ParaPointBase pp_16 = new ParaPointBase() { PointName = "变桨2制动状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_16);
                    ParaPointBase pp_17 = new ParaPointBase() { PointName = "变桨2电池状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_17);
                    ParaPointBase pp_18 = new ParaPointBase() { PointName = "变桨2进程状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_18);
                    ParaPointBase pp_19 = new ParaPointBase() { PointName = "变桨2轮毂维护使能", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_19);
                    ParaPointBase pp_20 = new ParaPointBase() { PointName = "2号桨叶上一次电池测试电压", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_20);

                    return new ObservableCollection<ParaPointBase>(lstPoints);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion
        #region Blade3Points
        /// <summary>
        /// Same twenty-entry layout as Blade1Points, with each numbered name changed to blade 3 and
        /// MDS3. As with blade 2, a change to one blade list has to be repeated by hand in the
        /// other two.
        /// </summary>
        public ObservableCollection<ParaPointBase> Blade3Points
        {
            get
            {
                try
                {
                    List<ParaPointBase> lstPoints = new List<ParaPointBase>();

                    ParaPointBase pp_1 = new ParaPointBase() { PointName = "3号桨叶角度", PointValue = "", PointUnit = "°" };
                    lstPoints.Add(pp_1);
                    ParaPointBase pp_2 = new ParaPointBase() { PointName = "3号桨叶当前故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_2);
                    ParaPointBase pp_3 = new ParaPointBase() { PointName = "3号桨叶当前报警", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_3);
                    ParaPointBase pp_4 = new ParaPointBase() { PointName = "3号桨叶MDS通讯OK", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_4);
                    ParaPointBase pp_5 = new ParaPointBase() { PointName = "MDS3读取的请求数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_5);
                    ParaPointBase pp_6 = new ParaPointBase() { PointName = "MDS3收到的响应数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_6);
                    ParaPointBase pp_7 = new ParaPointBase() { PointName = "MDS3丢失的响应数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_7);
                    ParaPointBase pp_8 = new ParaPointBase() { PointName = "CRC故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_8);
                    ParaPointBase pp_9 = new ParaPointBase() { PointName = "MDS3结构故障数量", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_9);
                    ParaPointBase pp_10 = new ParaPointBase() { PointName = "变桨3软件版本", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_10);
                    ParaPointBase pp_11 = new ParaPointBase() { PointName = "变桨3当前模式", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_11);
                    ParaPointBase pp_12 = new ParaPointBase() { PointName = "变桨3以安全速度切出", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_12);
                    ParaPointBase pp_13 = new ParaPointBase() { PointName = "变桨3当前故障", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_13);
                    ParaPointBase pp_14 = new ParaPointBase() { PointName = "变桨3当前报警", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_14);
                    ParaPointBase pp_15 = new ParaPointBase() { PointName = "变桨3电机状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_15);
                    ParaPointBase pp_16 = new ParaPointBase() { PointName = "变桨3制动状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_16);
                    ParaPointBase pp_17 = new ParaPointBase() { PointName = "变桨3电池状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_17);
                    ParaPointBase pp_18 = new ParaPointBase() { PointName = "变桨3进程状态", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_18);
                    ParaPointBase pp_19 = new ParaPointBase() { PointName = "变桨3轮毂维护使能", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_19);
                    ParaPointBase pp_20 = new ParaPointBase() { PointName = "3号桨叶上一次电池测试电压", PointValue = "", PointUnit = "" };
                    lstPoints.Add(pp_20);

                    // Returns a fresh collection on each read, like the other three getters.
                    return new ObservableCollection<ParaPointBase>(lstPoints);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #endregion
        #endregion

        #region ctor
        /// <summary>
        /// Constructor does no work of its own. The point lists are built only when their
        /// properties are read, so constructing the view model allocates none of them.
        /// </summary>
        public BladeControllerViewModel()
        {
        }
        #endregion
    }
}
