/*
 * Turns a license status code and the remaining time in seconds into a banner message and a flag
 * saying whether the banner is shown. SetData stores both inputs and recomputes the text at once,
 * so it is the only entry point. Content always notifies the view; DoShow notifies only on change.
 */
using System;
using Zaltetec.Monitoring.Utility.ViewModel;

namespace Zaltetec.Monitoring.View.Model
{
    public class CopyRightInfoModel : ViewModelBase
    {
        private bool doShow;
        private string content;

        private int Lefttime;
        private int RightStatus;
        //授权状态，0：默认状态；1：授权无效；2：授权到期；3：授权受限；4：授权正常
        //0表示无授权；1表示授权无效；2表示授权到期；3表示授权受限制（比如测试授权）；4表示授权正常

        public void SetData(int lefttime, int rightstauts)
        {
            this.Lefttime = lefttime;
            this.RightStatus = rightstauts;

            this.UpdateInfo();
        }

        private void UpdateInfo()
        {
            // Lefttime is in seconds and may be negative once the license has expired.
            TimeSpan leftTime = TimeSpan.FromSeconds(Lefttime);

            // Status 4 is the normal-license code. Only then is a countdown possible, and the
            // banner appears only within 30 days of expiry.
            if (RightStatus == 4)
            {
                // TimeSpan.Days truncates toward zero: 90000 s gives 1 day and -100000 s gives -1
                // day.
                if (Math.Abs(leftTime.Days) <= 30)
                {
                    if (Lefttime < 0)
                    {//授权失效
                        this.Content = string.Format("您的授权已过期{0}天", Math.Abs(leftTime.Days));
                    }
                    else if (Lefttime == 0)
                    {
                        // Exactly zero seconds left is still reported as one day remaining.
                        this.Content = "您的授权还剩1天";
                    }
                    else
                    {
                        // Rounds a partial day up: 90000 s is 1 whole day (86400 s) plus
                        // remainder, so 2 days are shown, while exactly 172800 s shows 2.
                        int leftDays = leftTime.Days * 24 * 3600 == Lefttime ? Math.Abs(leftTime.Days) : Math.Abs(leftTime.Days) + 1;
                        this.Content = string.Format("您的授权还剩{0}天", leftDays);
                    }

                    this.DoShow = true;
                }
                else
                {
                    // 不在横幅显示，关于对话框仍显示授权状态
                    this.Content = "授权正常";
                    // Content is still set while hidden, so other views reading it see the normal
                    // status text.
                    this.DoShow = false;
                }
            }
            else
            {//非授权正常状态，全部直接在右下角显示
                string rightstatus=string.Empty;

                // Code 0 means no license at all and gets its own message instead of the status
                // word format.
                if (RightStatus == 0)
                {
                    this.DoShow = true;
                    this.Content = "没有授权";
                }
                else
                {
                    switch (RightStatus)
                    {
                        case 1:
                            rightstatus = "无效";
                            break;
                        case 2:
                            rightstatus = "过期";
                            break;
                        case 3:
                            rightstatus = "受限";
                            break;
                        // Any code outside 0 to 4, for example 5 or a negative value, shows the
                        // unknown status word.
                        default:
                            rightstatus = "未知";
                            break;
                    }

                    this.DoShow = true;
                    this.Content = string.Format("您的授权{0}", rightstatus);
                }
            }
        }

        public bool DoShow
        {
            get { return doShow; }
            set
            {
                // Skipping equal values avoids redundant notifications when SetData is called
                // repeatedly with the same state.
                if (this.doShow != value)
                {
                    this.doShow = value;
                    this.NotifyPropertyChanged(() => DoShow);
                }
            }
        }

        public string Content
        {
            get { return content; }
            set
            {
                this.content = value;
                this.NotifyPropertyChanged(() => Content);
            }

        }
    }
}
