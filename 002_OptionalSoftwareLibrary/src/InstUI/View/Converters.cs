using System;
using System.Globalization;
using System.Windows.Data;
using InstUI.ViewModel;

namespace InstUI.View
{
    /// <summary>
    /// Text of a step in the step list: the resource dictionary (first value) looked up with the
    /// step's ResID (second value).
    /// </summary>
    public class StepTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new ResourceConverter().Convert(values[0], targetType, values[1], culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Reads the public field named by the parameter; DeviceInfo holds fields, which a binding path
    /// cannot reach.
    /// </summary>
    public class FieldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.GetType().GetField((string)parameter).GetValue(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
