/*
 * Bundles one raised event into a single object: its sender, its arguments of a type constrained
 * to EventArgs, and an extra command argument. Every property is a plain get/set with no checks.
 */
using System;
using Zaltetec.Monitoring.Client;

namespace Zaltetec.Monitoring.View.Util
{
    public class EventInformation<TEventArgsType> where TEventArgsType : EventArgs
    {
        private object sender;
        public object Sender
        {
            get { return sender; }
            set { sender = value; }
        }
        private TEventArgsType eventArgs;
        public TEventArgsType EventArgs
        {
            get { return eventArgs; }
            set { eventArgs = value; }
        }
        private object commandArgument;
        public object CommandArgument
        {
            get { return commandArgument; }
            set { commandArgument = value; }
        }
    }
}
