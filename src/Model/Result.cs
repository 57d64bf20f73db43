/*
 * A generic reply holder pairing a short result code with a list of records; both start unset.
 */
using System.Collections.Generic;

namespace Zaltetec.Monitoring.View.Model
{
    public class Result<T>
    {
        short resultCode;
        public short ResultCode
        {
            get { return resultCode; }
            set { resultCode = value; }
        }

        List<T> records;
        public List<T> Records
        {
            get { return records; }
            set { records = value; }
        }
    }
}
