/*
 * Represents one procedure code row with its amount and quantity, and gives it a sort order for
 * Array.Sort or List.Sort. Each instance's SortByCode flag picks between comparing numeric ids and
 * comparing ADA code text.
 */
using System;

namespace FSEAT
{
    // ** Item we're comparing **
    public class ProcCode : IComparable<ProcCode>
    {
        // Key Fields
        public int m_procCodeId;
        public string m_aDACode;
        public string m_description;
        public decimal m_amt;
        public int m_quantity;

        /// <summary>
        /// Read from the left-hand item only, so every item in one sort should carry the same
        /// value.
        /// </summary>
        public bool SortByCode;

        public ProcCode()
        {
            m_quantity = 0;
            m_amt = 0;
            SortByCode = true;
        }

        // ** Order by code id, or by ADA code with non-numeric codes first. **
        int IComparable<ProcCode>.CompareTo(ProcCode other)
        {
            int ret = 0;
            if (SortByCode)
            {
                if (m_procCodeId > other.m_procCodeId) ret = 1;
                else if (m_procCodeId < other.m_procCodeId) ret = -1;
            }
            else
            {
                // Both codes must be non-empty, since character index 0 is read; for example
                // "D0120" sorts before "01110" here regardless of String.Compare.
                if (!Char.IsNumber(m_aDACode, 0) && Char.IsNumber(other.m_aDACode, 0)) return -1;
                if (Char.IsNumber(m_aDACode, 0) && !Char.IsNumber(other.m_aDACode, 0)) return 1;
                // This is a culture-sensitive comparison, not an ordinal one.
                ret = String.Compare(m_aDACode, other.m_aDACode);
            }
            return ret;
        }

    }
}
