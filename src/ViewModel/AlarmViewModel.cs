/*
 * View model for a live alarm list. Once started, a one-second timer collects alarm and warning
 * entries from the fans held by TcpProvider.Instance, filtered by the selected fan and type. It
 * builds a fresh Alarms list in UpdateAlarms, then queues UpdateList through the Dispatcher to
 * rebuild the bound DispAlarms collection. OnStart, OnStop and each tick lock the timer object, so
 * they never run together. Reading Fans or AlarmType resets the current selection to the "所有"
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zaltetec.Monitoring.View.Provider;
using Zaltetec.Monitoring.View.Model;
using System.Windows.Input;
using Zaltetec.Monitoring.View.HWChannel;
using System.Windows;
using System.Timers;

namespace Zaltetec.Monitoring.View.ViewModel
{
    public class AlarmViewModel : HWViewModelBase
    {
        /// <summary>
        /// The first entry is the default SelectedType and matches both categories in UpdateAlarms;
        /// each of the other two matches one category.
        /// </summary>
        List<string> alarmType = new List<string>() { "所有", "故障", "告警" };
        FanModel selectedDevice;
        string selectedType;
        List<AlarmModel> alarms;
        ICommand startCmd;
        ICommand stopCmd;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so UpdateAlarms runs off the
        /// UI thread. Only OnStart starts it.
        /// </summary>
        Timer timer = new Timer(1000);
        ObservableCollection<AlarmModel> dispAlarms = new ObservableCollection<AlarmModel>();
        /// <summary>
        /// -1 means no row is selected; UpdateList saves this value and restores it around each
        /// rebuild.
        /// </summary>
        public int selectedIdx = -1;

        public AlarmViewModel(IFanProvider _provider)
            : base(_provider)
        {
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }


        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stop-update-start under the lock keeps a slow update from overlapping the next tick
            // and from racing OnStart or OnStop; a tick that was waiting while OnStop stopped the
            // timer does nothing.
            lock (timer)
            {
                if (!timer.Enabled)
                {
                    return;
                }
                timer.Stop();
                UpdateAlarms();
                timer.Start();

            }
        }

        public ObservableCollection<AlarmModel> DispAlarms
        {
            get
            {
                return dispAlarms;
            }
            set
            {
                dispAlarms = value;
                NotifyPropertyChanged(() => DispAlarms);
            }
        }

        public int SelectedIdx
        {
            get
            {
                return selectedIdx;
            }
            set
            {
                selectedIdx = value;
                NotifyPropertyChanged(() => SelectedIdx);
            }
        }
        /// <summary>
        /// 当前报警列表
        /// </summary>
        public List<AlarmModel> Alarms
        {
            get
            {
                return alarms;
            }
            set
            {
                alarms = value;
            }
        }

        /// <summary>
        /// 变桨柜列表数据
        /// </summary>
        public ObservableCollection<FanModel> Fans
        {
            get
            {
                // A new collection is built on every read. The placeholder with Fanid 0 is the
                // entry UpdateAlarms expands to all fans.
                ObservableCollection<FanModel> fans = new ObservableCollection<FanModel>();
                fans.Add(new FanModel()
                {
                    Fanid = 0,
                    Name = "所有",
                });
                for (int i = 0; i < TcpProvider.Instance.Fans.Count; i++)
                {
                    fans.Add(TcpProvider.Instance.Fans[i]);
                }

                if (fans != null)
                {
                    // Side effect: each read of Fans resets SelectedDevice to the placeholder.
                    SelectedDevice = fans[0];
                }

                return fans;
            }
        }

        /// <summary>
        /// 报警类型
        /// </summary>
        public List<string> AlarmType
        {
            get
            {
                // Side effect: each read resets SelectedType to "所有".
                SelectedType = alarmType[0];
                return alarmType;
            }
        }

        public FanModel SelectedDevice
        {
            get
            {
                return selectedDevice;
            }
            set
            {
                selectedDevice = value;
                NotifyPropertyChanged(() => SelectedDevice);
            }
        }
        public string SelectedType
        {
            get
            {
                return selectedType;
            }

            set
            {
                selectedType = value;
                NotifyPropertyChanged(() => SelectedType);
            }
        }


        public ICommand StartCmd
        {
            get
            {
                if (startCmd == null)
                {
                    startCmd = new RelayCommand(OnStart);
                }
                return startCmd;
            }
        }

        public ICommand StopCmd
        {
            get
            {
                if (stopCmd == null)
                {
                    stopCmd = new RelayCommand(OnStop);
                }
                return stopCmd;
            }
        }

        private void OnStart(object obj)
        {
            lock (timer)
            {
                // A fresh collection replaces the null left by OnStop, because UpdateList does
                // nothing while DispAlarms is null.
                DispAlarms = new ObservableCollection<AlarmModel>();
                // One immediate update fills the list without waiting a full second for the first
                // tick.
                UpdateAlarms();
                timer.Start();

            }
        }

        private void OnStop(object obj)
        {
            lock (timer)
            {
                timer.Stop();
                // Nulling DispAlarms after stopping makes any UpdateList already queued by a last
                // tick return without touching the view.
                DispAlarms = null;
            }
        }

        private void UpdateAlarms()
        {
            List<AlarmModel> updatedAlarms = new List<AlarmModel>();
            // With no selected device, the previous Alarms list is kept and no UI update is
            // queued.
            if (SelectedDevice == null)
            {
                return;
            }

            //新数据
            List<FanModel> fans = new List<FanModel>();
            FanModel sltDev = SelectedDevice;
            if (sltDev.Fanid == 0)
            {
                fans.AddRange(TcpProvider.Instance.Fans);
            }
            else
            {
                fans.Add(sltDev);
            }

            for (int i = 0; i < fans.Count; ++i)
            {
                FanModel fan = fans[i];
                // Fans that are not communicating add nothing, even if they still carry alarm
                // points.
                if (!fan.IsComOK)
                {
                    continue;
                }

                // Example: with "所有", a fan whose alarm BinPoint yields two details and whose
                // warning BinPoint yields one adds three rows, two "故障" and one "告警". With "告警",
                // only the one warning row is added.
                if ((SelectedType == "所有" || SelectedType == "故障") && fan.AlarmPoints != null)
                {
                    foreach (var a in fan.AlarmPoints)
                    {
                        ParaPointBase v = a;
                        // Only BinPoint entries produce rows, and each detail returned by
                        // GetDetial becomes one AlarmModel.
                        if (v is BinPoint)
                        {
                            BinPoint bp = v as BinPoint;

                            foreach (AlarmDetail det in bp.GetDetial())
                            {
                                AlarmDetail det1 = det;
                                AlarmModel alam = new AlarmModel()
                                {
                                    FanName = fan.Name,
                                    AlarmType = "故障",
                                    Detail = det1.Desc,
                                    Source = bp.DeviceName,
                                };
                                updatedAlarms.Add(alam);
                            }
                        }
                    }
                }

                if ((SelectedType == "所有" || SelectedType == "告警") && fan.WarningPoints != null)
                {
                    foreach (var a in fan.WarningPoints)
                    {
                        ParaPointBase v = a;
                        if (v is BinPoint)
                        {
                            BinPoint bp = v as BinPoint;

                            foreach (AlarmDetail det in bp.GetDetial())
                            {
                                AlarmDetail det1 = det;
                                AlarmModel alam = new AlarmModel()
                                {
                                    FanName = fan.Name,
                                    AlarmType = "告警",
                                    Detail = det1.Desc,
                                    Source = bp.DeviceName,
                                };
                                updatedAlarms.Add(alam);
                            }
                        }
                    }
                }
            }

            // The list is swapped whole rather than edited in place, so UpdateList always reads
            // one complete snapshot.
            Alarms = updatedAlarms;
            // A WPF-bound ObservableCollection must be changed on its dispatcher thread, so the
            // rebuild is queued there. BeginInvoke returns without waiting, which keeps the timer
            // lock short.
            Dispatcher.BeginInvoke(new Action(UpdateList));
        }

        private void UpdateList()
        {
            if (DispAlarms == null)
            {
                return;
            }

            // The index is read before Clear, so a change made while the list is emptied and
            // refilled is overwritten by the earlier value.
            int selectIdx = SelectedIdx;
            DispAlarms.Clear();

            if (Alarms == null)
            {
                return;
            }

            if (Alarms.Count == 0)
            {
                return;
            }

            List<AlarmModel> alarmList = Alarms;
            for (int i = 0; i < alarmList.Count; ++i)
            {
                if (alarmList[i] == null)
                {
                    // A null entry ends the copy, and any entries after it are not shown.
                    break;
                }
                DispAlarms.Add(alarmList[i]);
            }
            SelectedIdx = selectIdx;
        }
    }
}
