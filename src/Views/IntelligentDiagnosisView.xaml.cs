/*
 * Code-behind for a diagnosis list that binds to an IntelligentDiagnosisViewModel built on the
 * shared TcpProvider instance. Time-range radio buttons record their tag in lastTag, so a
 * cancelled custom-range dialog can restore the previous choice. DgnssDataDetail builds a title
 * and detail text for the selected file, reading the detail from an encrypted file or writing that
 * file depending on CheckFlag. It then fills the shared DiagnosisDetailsWindowViewModel and shows
 * the window modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zaltetec.Monitoring.View.ViewModel;
using Zaltetec.Monitoring.View.Provider;
using System.IO;
using Zaltetec.Monitoring.Utility;
using System.Xml.Linq;
using System.Windows.Input;

namespace Zaltetec.Monitoring.View.Views
{
    /// <summary>
    /// IntelligentDiagnosisView.xaml 的交互逻辑
    /// </summary>
    public partial class IntelligentDiagnosisView : UserControl
    {
        /// <summary>
        /// Tag of the last confirmed range option; the switch below maps "0" to one day, "1" week,
        /// "2" month and "3" custom.
        /// </summary>
        private string lastTag = "0";
        public IntelligentDiagnosisView()
        {
            InitializeComponent();
            this.DataContext = new IntelligentDiagnosisViewModel(TcpProvider.Instance);
        }
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            this.lastTag = (e.Source as RadioButton).Tag as string;

        }

        private void UserDefine_QueryTime(object sender, RoutedEventArgs e)
        {
            (this.DataContext as IntelligentDiagnosisViewModel).CancelUserDefine = false;
            // CancelUserDefine is set only when the dialog returns false, so the view model can
            // tell that the custom range was abandoned.
            if (new UserDefineTimeRange(this.UserDefineTime) { Owner = Application.Current.MainWindow }.ShowDialog()==false)
            {
                (this.DataContext as IntelligentDiagnosisViewModel).CancelUserDefine = true;
                // Re-checks the previously confirmed option; an unrecognised tag leaves the
                // selection unchanged.
                switch (this.lastTag)
                {
                    case "0":
                        this.RadioOneDay.IsChecked = true;
                        break;
                    case "1":
                        this.RadioOneWeek.IsChecked = true;
                        break;
                    case "2":
                        this.RadioOneMonth.IsChecked = true;
                        break;
                    case "3":
                        this.RadioUserDefine.IsChecked = true;
                        break;
                }
            }
            else 
            {
                // Only a confirmed dialog makes the custom option the new fallback.
                this.lastTag = (e.Source as RadioButton).Tag as string;
            }

        }

        /// <summary>
        /// Reopens the range dialog from the time text itself; on confirmation the view model
        /// receives the text now in UserDefineTime, and cancelling changes nothing.
        /// </summary>
        private void UserDefineTime_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (new UserDefineTimeRange(this.UserDefineTime) { Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                (this.DataContext as IntelligentDiagnosisViewModel).CancelUserDefine = false;
                (this.DataContext as IntelligentDiagnosisViewModel).OnUserDefine(this.UserDefineTime.Text);
            }
        }

        /// <summary>
        /// With no file selected this returns without opening anything.
        /// </summary>
        private void DgnssDataDetail(object Sender, RoutedEventArgs e)
        {
            if ((this.DataContext as IntelligentDiagnosisViewModel).SelectedFile == null)
                return;
            // Only the first result-description ID is used for the lookup.
            int resID = (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.WaveRecord.nResultDescribeID[0];
            string title = string.Empty;
            DiagnosisTxt txt;
            // An ID missing from the table yields a title naming that ID.
            if (!IntelligentDiagnosisViewModel.Instance.DiagnosisTable.TryGetValue(resID, out txt))
            {
                title = string.Format("未知诊断(ResultID:{0})", resID);
            }
            else 
            {
                title = txt.resume;
            }
            string detail = string.Empty;
            // CheckFlag 1 marks a file whose detail the else branch has already written, so it is
            // read back instead of regenerated.
            if ((this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.CheckFlag == 1)
            {
                string filename = (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.AnalyticFileName;
                int pos = filename.LastIndexOf(".");
                // The final dot is kept, so result.cfg decrypts to a temporary result.dll beside
                // it, which XDocument then loads from disk.
                string filepath = filename.Substring(0, pos + 1);
                string datfilename = filepath + "dll";
                byte[] cfg = Zaltetec.Monitoring.Utility.EncryptUtil.DecryptOldCfgFile(filename);
                File.WriteAllBytes(datfilename, cfg);

                XDocument xdoc = XDocument.Load(datfilename, LoadOptions.None);
                IEnumerable<XElement> diagnosisQuery = from serverInfo in xdoc.Descendants("diagnosis")
                                                       select serverInfo;
                int resId = 0;
                // If several diagnosis elements match, the last one's detail wins; with none,
                // detail stays empty.
                foreach (XElement resultEle in diagnosisQuery)
                {
                    if (int.TryParse(resultEle.Attribute("id").Value, out resId))
                    {
                        if (resId == resID)
                        {
                            detail = resultEle.Element("detail").Value;
                        }
                    }
                }
                File.Delete(datfilename);
            }
            else 
            {
                try
                {
                    Directory.CreateDirectory((this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.AnalyticFilePath);
                    DiagnosisTxt diagnose;
                    // An unknown ID resets CheckFlag to 0, so the next open takes this branch
                    // again.
                    if (!(this.DataContext as IntelligentDiagnosisViewModel).DiagnosisTable.TryGetValue(resID, out diagnose))
                    {
                        detail = string.Format("未知诊断(ResultID:{0})", resID);
                        (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.CheckFlag = 0;
                    }
                    else 
                    {
                        detail = diagnose.detail;
                        // Writes the same element shape the read branch searches for, so the next
                        // open takes the CheckFlag 1 path.
                        XElement detailFile = new XElement("diagnosis",
                                                           new XAttribute("id", resID),
                                                           new XElement("detail", detail));
                        XDocument doc = new XDocument(detailFile);
                        string filename = (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.AnalyticFileName;
                        MemoryStream ms = new MemoryStream();
                        doc.Save(ms);
                        byte[] cfgBuffer = EncryptUtil.EncryptOldCfg(ms.ToArray());
                        File.WriteAllBytes(filename, cfgBuffer);
                        ms.Close();
                        (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.CheckFlag = 1;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and CheckFlag reset to 0; detail keeps whatever was
                    // set before the failure.
                    Zaltetec.Monitoring.Log.SingletonLogger.Instance.Error(ex.Message);
                    (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.CheckFlag = 0;
                }

            }
            // The detail view model is a shared instance, so every property is overwritten before
            // each showing.
            DiagnosisDetailsWindowViewModel.Instance.VeracityStr = (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.SelfEstimateStr1;//准确性
            DiagnosisDetailsWindowViewModel.Instance.TitleStr = title;
            DiagnosisDetailsWindowViewModel.Instance.IsHandled = (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile.HandleFlag == 1 ? true : false;
            // Untreated is the inverse of IsHandled, which is true only when HandleFlag is 1.
            DiagnosisDetailsWindowViewModel.Instance.Untreated = !DiagnosisDetailsWindowViewModel.Instance.IsHandled;
            DiagnosisDetailsWindowViewModel.Instance.FeedbackStr = string.Empty;
            // Each line gets an eight-space indent: "a\nb" becomes eight spaces, a, CRLF, eight
            // spaces, b.
            string tval = detail.Replace("\n", "\r\n        ");
            tval = "        " + tval;
            DiagnosisDetailsWindowViewModel.Instance.AnalyseStr = tval;
            DiagnosisDetailsWindowViewModel.Instance.IntllgntDgnssFile = (this.DataContext as IntelligentDiagnosisViewModel).SelectedFile;
            new DiagnosisDetailsWindow() { Owner = Application.Current.MainWindow, DataContext = DiagnosisDetailsWindowViewModel.Instance }.ShowDialog();
        }

        /// <summary>
        /// Resets both pickers to their first entries, selects the one-day option, sets every
        /// filter to "all" and runs the query with a null parameter.
        /// </summary>
        public void QueryOneDay()
        {
            this.idselectdevice.SelectedIndex = 0;
            this.idselecttype.SelectedIndex = 0;
            this.RadioOneDay.IsChecked = true;
            (this.DataContext as IntelligentDiagnosisViewModel).DateTimeStr = "一天内";
            (this.DataContext as IntelligentDiagnosisViewModel).SelectedFan = new Model.FanModel() { Fanid = 0, Name = "所有" };
            (this.DataContext as IntelligentDiagnosisViewModel).QueryDevice = "所有设备";
            (this.DataContext as IntelligentDiagnosisViewModel).QueryEvents = "所有文件";
            (this.DataContext as IntelligentDiagnosisViewModel).OnQuery(null);
        }
    }
}
