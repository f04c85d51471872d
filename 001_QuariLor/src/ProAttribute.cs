/*
 * Description attribute that also carries display metadata: a sort Index defaulting to
 * double.MaxValue, display name, unit defaulting to None, alias, a major flag, and input and
 * output flags both defaulting to true.
 */
using QuariLor;

using System;
using System.ComponentModel;



namespace QuariLor
{
    public class ProAttribute : DescriptionAttribute
    {
        public double Index { get; set; } = double.MaxValue;

        public string DisplayName { get; set; }

        public Unit Unit { get; set; } = Unit.None;

        public string Alias { get; set; }

        public bool IsMajorProperty { get; set; }

        public bool IsEableOutput { get; set; } = true;

        public bool IsEableInput { get; set; } = true;

    }
}
