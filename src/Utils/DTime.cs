using System;

namespace Utils
{
    /// <summary>
    /// A date: Date is the date part of the value given.
    /// </summary>
    public class DTime
    {
        private DateTime value_;

        public DTime(DateTime value)
        {
            value_ = value;
        }

        public DateTime Date
        {
            get { return value_.Date; }
        }
    }
}
