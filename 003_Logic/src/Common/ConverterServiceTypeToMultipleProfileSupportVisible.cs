/*
 * Two WPF value converters turn a boxed ServiceType into a Visibility, so that a bound element is
 * shown only for certain service types. The first shows its target for WCDMA_D, WCDMA_CSD and
 * CDMA_2000_1X_PACKET. The second shows it only for the two CDMA_2000_1xEv_DO revisions. Both
 * collapse the target for null and for every other value. Neither converter keeps state, and each
 * ConvertBack ignores its input and returns ServiceType.UNKNOWN, so a two-way binding writes
 * UNKNOWN back to the source.
 */
using System;
using System.Windows.Data;
using System.Windows;
using Calvalin.SOLDAFEN;


namespace Logic.Common
{
    public class ServiceTypeTo3GVisibleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source, such as an unset binding, collapses the target before the value is
            // unboxed as a ServiceType.
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            Visibility visible = Visibility.Collapsed;

            // Values not listed here keep the Collapsed default, as do the listed cases that only
            // break.
            switch ((ServiceType)value)
            {
                case ServiceType.WCDMA_D:
                    visible = Visibility.Visible;
                    break;
                case ServiceType.WCDMA_CSD:
                    visible = Visibility.Visible;
                    break;
                case ServiceType.CDMA_2000_1X_PACKET:
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case ServiceType.GSM_CSD:
                    break;
                case ServiceType.UNKNOWN:
                    break;
            }
            return visible;


        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ServiceType.UNKNOWN;
        }
        #endregion
    }
    public class ServiceTypeTo2GVisibleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            Visibility visible = Visibility.Collapsed;

            // Only the two CDMA_2000_1xEv_DO cases below change the result; every other value
            // stays Collapsed.
            switch ((ServiceType)value)
            {
                case ServiceType.CDMA_2000_1xEv_DO_REV0:
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case ServiceType.CDMA_2000_1xEv_DO_REVA:
                    {
                        visible = Visibility.Visible;
                    }
                    break;
                case ServiceType.GSM_CSD:
                    break;
                case ServiceType.UNKNOWN:
                    break;
                case ServiceType.WCDMA_D:
                    break;
                case ServiceType.WCDMA_CSD:
                    break;
                case ServiceType.CDMA_2000_1X_PACKET:
                    break;
            }
            return visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ServiceType.UNKNOWN;
        }
        #endregion
    }

}
