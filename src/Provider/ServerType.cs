/*
 * Enums for the server and client software kinds, and the contract that view models use to get
 * station data. IFanProvider extends INotifyPropertyChanged so that views can bind to PlantName.
 * The save methods report success as a bool. Each history query takes a DateTime for the day,
 * month or year plus the point definitions to fetch, and returns HistData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Zaltetec.Monitoring.View.Model;

namespace Zaltetec.Monitoring.View.Provider
{
    /// <summary>
    /// 服务器类型
    /// </summary>
    public enum ServerType
    {
        SingleDFIG,
        SingleFullPower,
        SingleSolar,
        hopeCloud,
        ClientMultiStations
    }

    /// <summary>
    /// 客户端软件类型
    /// </summary>
    public enum SoftwareType
    {
        hopeView
    }

    /// <summary>
    /// 风场数据提供者：视图模型通过它取风场名称、总览图、布局和历史数据
    /// </summary>
    public interface IFanProvider : INotifyPropertyChanged
    {
        string PlantName { get; }
        byte[] GetImage();
        bool SaveIamge(byte[] bytes);
        bool SaveFansXY(List<FanXYCfg> xyconfigs);
        ObservableCollection<PointModel> GetOverviewTablePoints();
        HistData GetHistDayData(DateTime day, List<HistPointDef> histpoints);
        HistData GetHistMonthData(DateTime month, List<HistPointDef> histpoints);
        HistData GetHistYearData(DateTime year, List<HistPointDef> histpoints);
    }
}
