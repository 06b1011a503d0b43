/*
 * Purchase period categories with explicit numeric values. unknow, 0, is the enum's default value.
 */
using System;

namespace NetPowAnalysis.Enum
{
    public enum PurchaseCategory
    {
        one_day = -1,
        one_week = 7,
        one_month = 1,
        three_month = 3,
        one_year = 12,
        permanent = 13,
        three_years = 36,
        unknow = 0,
    }
}
