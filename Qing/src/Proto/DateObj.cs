/*
 * Starts with the current local time as Raw and prints Raw through its own ToString, ignoring tp.
 */
using Qing.Lang;

namespace Qing.Proto
{
    /// <summary>日期对象，Raw 为 DateTime</summary>
    public class DateObj : Obj
    {
        public DateObj()
        {
            Raw = DateTime.Now;
        }

        public override string toStr(string tp = "")
        {
            return Raw.ToString();
        }
    }
}
