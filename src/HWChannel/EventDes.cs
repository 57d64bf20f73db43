namespace Zaltetec.Monitoring.View.HWChannel
{
    /// <summary>
    /// Plain data holder with no validation; every string may be null.
    /// </summary>
    public class EventDes
    {
        public string EventName { get; set; }
        public string EventType { get; set; }
        public int Level { get; set; }
        public string EventExplanation { get; set; }
    }
}
