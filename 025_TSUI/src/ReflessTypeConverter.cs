/*
 * Converts between ReflectorType values and their display text using
 * Frm_AddReflector.ReflectorTypiesDescriptions. The forward direction is a direct lookup by key.
 * The reverse direction is a linear search for a matching text.
 */
using QuariLor;
using QuariLor.TraverseNet;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using QuataLor.Async;
using TMOS_TsControl.BLL;
using TMOS_TsControl.BLL.Resection;
using MyUiLibrary;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor.BLL;
using TsControlor.BLL.Resection;
using System.Windows.Controls;
using Microsoft.Win32;
using TsControlor;

namespace TSUI
{
    public class ReflessTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast requires value to be a ReflectorType.
            return Frm_AddReflector.ReflectorTypiesDescriptions[(ReflectorType)value];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToString is called on value directly, so value must be non-null.
            var name = value.ToString();
            foreach (var reflector in Frm_AddReflector.ReflectorTypiesDescriptions)
            {
                // When two types share a description, the first one enumerated wins.
                if (name == reflector.Value)
                {
                    return reflector.Key;
                }
            }
            // Text with no matching description maps back to AUTO.
            return ReflectorType.AUTO;
        }
    }
}
