// Stand-in for the card hardware: the subunits of a Piplx card, holding their state in memory.
using System;

namespace Pickering.Lxi.Piplx
{
    /// <summary>
    /// Kinds of subunit.
    /// </summary>
    public enum SubunitType
    {
        PrecisionResistor,
        Multiplexer,
        Switch
    }

    /// <summary>
    /// Ways a resistance is set.
    /// </summary>
    public enum ResistanceSettingMode
    {
        Superceed
    }

    /// <summary>
    /// Stores of calibration data.
    /// </summary>
    public enum CalibrationStore
    {
        Main
    }

    /// <summary>
    /// Date of a calibration: year and day of the year.
    /// </summary>
    public class CalibrationDate
    {
        public int Year { get; set; }

        public int Day { get; set; }
    }

    /// <summary>
    /// A subunit of a card.
    /// </summary>
    public abstract class Subunit
    {
        protected Subunit(SubunitType subunitType, int bitsCount)
        {
            SubunitType = subunitType;
            BitsCount = bitsCount;
        }

        public SubunitType SubunitType { get; private set; }

        public int BitsCount { get; private set; }

        /// <summary>
        /// Puts the subunit to its power-on state.
        /// </summary>
        internal abstract void PowerOn();

        /// <summary>
        /// Throws where the bit, numbered from 1, is not in the subunit.
        /// </summary>
        protected void CheckBit(int bit)
        {
            if (bit < 1 || bit > BitsCount)
            {
                throw new ArgumentOutOfRangeException("bit", bit, "Bit number must be from 1 to " + BitsCount + ".");
            }
        }
    }

    /// <summary>
    /// A precision resistor: open, shorted, or a resistance in steps of InternalDelta.
    /// </summary>
    public class PrecisionResistorSubunit : Subunit
    {
        private double value;

        internal PrecisionResistorSubunit(double minimumResistance, double maximumResistance, double internalDelta)
            : base(SubunitType.PrecisionResistor, 1)
        {
            MinimumResistance = minimumResistance;
            MaximumResistance = maximumResistance;
            InternalDelta = internalDelta;
            PowerOn();
        }

        public double MinimumResistance { get; private set; }

        public double MaximumResistance { get; private set; }

        public double InternalDelta { get; private set; }

        public CalibrationDate ReadCalibrationDate(CalibrationStore store)
        {
            // This stub gives one fixed date for any store, where the library reads the date
            // stored on the card.
            return new CalibrationDate { Year = 2026, Day = 32 };
        }

        public double GetValue()
        {
            return value;
        }

        /// <summary>
        /// Sets the resistance: below the minimum the resistor is shorted, above the maximum open.
        /// </summary>
        public void SetValue(ResistanceSettingMode mode, double resistance)
        {
            if (double.IsNaN(resistance))
            {
                throw new ArgumentException("Resistance is not a number.", "resistance");
            }
            if (resistance < MinimumResistance)
            {
                value = 0;
            }
            else if (resistance > MaximumResistance)
            {
                value = double.PositiveInfinity;
            }
            else
            {
                value = Math.Min(Math.Max(Math.Round(resistance / InternalDelta) * InternalDelta, MinimumResistance), MaximumResistance);
            }
        }

        internal override void PowerOn()
        {
            value = double.PositiveInfinity;
        }
    }

    /// <summary>
    /// A multiplexer: at most one bit selected.
    /// </summary>
    public class MultiplexerSubunit : Subunit
    {
        private readonly int powerOnBit;
        private int selectedBit;

        /// <param name="powerOnBit">the bit selected at power-on, 0 for none</param>
        internal MultiplexerSubunit(int bitsCount, int powerOnBit)
            : base(SubunitType.Multiplexer, bitsCount)
        {
            this.powerOnBit = powerOnBit;
            PowerOn();
        }

        /// <summary>
        /// The selected bit, -1 when none is.
        /// </summary>
        public int GetSelectedBit()
        {
            return selectedBit == 0 ? -1 : selectedBit;
        }

        public void OperateBit(int bit, bool on)
        {
            CheckBit(bit);
            if (on)
            {
                selectedBit = bit;
            }
            else if (selectedBit == bit)
            {
                selectedBit = 0;
            }
        }

        public void ClearSubunit()
        {
            selectedBit = 0;
        }

        internal override void PowerOn()
        {
            selectedBit = powerOnBit;
        }
    }

    /// <summary>
    /// A subunit of independent switches.
    /// </summary>
    public class SwitchSubunit : Subunit
    {
        private bool[] bits;

        internal SwitchSubunit(int bitsCount)
            : base(SubunitType.Switch, bitsCount)
        {
            PowerOn();
        }

        public void OperateBit(int bit, bool on)
        {
            CheckBit(bit);
            bits[bit - 1] = on;
        }

        /// <summary>
        /// The bit pattern in 32-bit words, bit 1 in the lowest bit of the first word.
        /// </summary>
        public int[] ViewSubunit()
        {
            int[] words = new int[(BitsCount + 31) / 32];
            for (int i = 0; i < BitsCount; i++)
            {
                if (bits[i])
                {
                    words[i / 32] |= 1 << (i % 32);
                }
            }
            return words;
        }

        internal override void PowerOn()
        {
            bits = new bool[BitsCount];
        }
    }
}
