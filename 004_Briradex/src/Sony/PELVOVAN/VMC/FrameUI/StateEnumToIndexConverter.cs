/*
 * Converts between StateEnum values and zero-based Grid indexes by a fixed offset of 100, so the
 * states shown must have values starting at 100 and running consecutively in Grid order.
 */
using System;
using System.Windows.Data;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// 将StateEnum转换为Grid索引
    /// 注意：StateEnum的排序，需要和Grid中截面的摆放顺序相同
    /// 注意：修改StateEnum的顺序，需要同步这个Converter
    /// </summary>
    [ValueConversion(typeof(StateEnum), typeof(int))]
    class StateEnumToIndexConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int intIndex = 0;

            StateEnum state = (StateEnum)value;
            try
            {
                // For example, a state whose value is 102 gives index 2.
                intIndex = (int)state - 100;
            }
            catch
            {
            }

            return intIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int intIndex = (int)value;

            StateEnum state = StateEnum.None;
            try
            {
                // Inverse of Convert: index 3 gives the StateEnum value 103. The incoming value
                // must be a boxed int for the cast above.
                state = (StateEnum)(intIndex + 100);
            }
            catch
            {
            }

            return state;
        }

        #endregion
    }
}
