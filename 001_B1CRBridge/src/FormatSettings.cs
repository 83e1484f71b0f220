/*
 * Carries number, currency, date and time display settings as plain values for COM clients. Each
 * private field has a matching get/set pair that stores or returns it unchanged. Nothing is
 * validated, and unset fields read as 0, false or null.
 */
using System;
using System.Runtime.InteropServices;

namespace B1CRBridge
{
    /// <summary>
    /// The fixed Guid and ProgId identify this class to COM clients. AutoDual builds the class
    /// interface from declaration order, so inserting or reordering members can disturb early-bound
    /// clients.
    /// </summary>
    [Guid("C46F0919-D8BC-467d-9518-23C592F6CC69")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId(("B1CRBridge.FormatSettings"))]
    public class FormatSettings
    {
        /// <summary>
        /// Decimal-place counts for different kinds of numbers; any int is accepted, and the value
        /// reads as 0 until it is set.
        /// </summary>
        private int decimalAmount;
        private int decimalPrices;
        private int decimalRates;
        private int decimalQuantities;
        private int decimalPercent;
        private int decimalUnits;
        /// <summary>
        /// The separator strings stay null until a setter is called, and the getters return null
        /// until then.
        /// </summary>
        private String decimalSeparator;
        private String decimalThousandsSeparator;
        /// <summary>
        /// Defaults to false until setCurrencyOnTheRight is called.
        /// </summary>
        private bool currencyOnTheRight;
        private String dateSeparator;
        /// <summary>
        /// These four integer codes are stored exactly as given; no range is checked here.
        /// </summary>
        private int dateFormatOrder;
        private int yearFormat;
        private int monthFormat;
        private int timeFormat;

        /// <summary>
        /// COM creation through the ProgId needs this public parameterless constructor.
        /// </summary>
        public FormatSettings()
        {
            // does nothing
        }

        /// <summary>
        /// The getters return Int32 and the setters take int; these are the same type, so values
        /// round-trip exactly.
        /// </summary>
        public Int32 getDecimalAmount()
        {
            return decimalAmount;

        }

        public void setDecimalAmount(int decimalAmount)
        {
            this.decimalAmount = decimalAmount;

        }

        public Int32 getDecimalPrices()
        {
            return decimalPrices;

        }

        public void setDecimalPrices(int decimalPrices)
        {
            this.decimalPrices = decimalPrices;
        }

        public Int32 getDecimalRates()
        {
            return decimalRates;
        }

        public void setDecimalRates(int decimalRates)
        {
            this.decimalRates = decimalRates;
        }

        public Int32 getDecimalQuantities()
        {
            return decimalQuantities;
        }

        public void setDecimalQuantities(int decimalQuantities)
        {
            this.decimalQuantities = decimalQuantities;
        }

        public Int32 getDecimalPercent()
        {
            return decimalPercent;
        }

        public void setDecimalPercent(int decimalPercent)
        {
            this.decimalPercent = decimalPercent;
        }

        public Int32 getDecimalUnits()
        {
            return decimalUnits;
        }

        public void setDecimalUnits(int decimalUnits)
        {
            this.decimalUnits = decimalUnits;
        }

        public String getDecimalSeparator()
        {
            return decimalSeparator;
        }

        public void setDecimalSeparator(String decimalSeparator)
        {
            this.decimalSeparator = decimalSeparator;
        }

        public String getDecimalThousandsSeparator()
        {
            return decimalThousandsSeparator;
        }

        public void setDecimalThousandsSeparator(String decimalThousandsSeparator)
        {
            this.decimalThousandsSeparator = decimalThousandsSeparator;
        }

        public bool getCurrencyOnTheRight()
        {
            return currencyOnTheRight;
        }

        public void setCurrencyOnTheRight(bool currencyOnTheRight)
        {
            this.currencyOnTheRight = currencyOnTheRight;
        }

        public String getDateSeparator()
        {
            return dateSeparator;
        }

        public void setDateSeparator(String dateSeparator)
        {
            this.dateSeparator = dateSeparator;
        }

        public Int32 getDateFormatOrder()
        {
            return dateFormatOrder;
        }

        public void setDateFormatOrder(int dateFormatOrder)
        {
            this.dateFormatOrder = dateFormatOrder;
        }

        public Int32 getYearFormat()
        {
            return yearFormat;
        }

        public void setYearFormat(int yearFormat)
        {
            this.yearFormat = yearFormat;
        }

        public Int32 getMonthFormat()
        {
            return monthFormat;
        }

        public void setMonthFormat(int monthFormat)
        {
            this.monthFormat = monthFormat;
        }

        public Int32 getTimeFormat()
        {
            return timeFormat;
        }

        public void setTimeFormat(int timeFormat)
        {
            this.timeFormat = timeFormat;
        }
    }
}
