/*
 * Loads cursors embedded in this assembly as manifest resources under the "PbResource.Cursor."
 * prefix, either as a ready Cursor or as an in-memory copy of the resource bytes.
 * CursorLoaderConverter lets a binding turn a CursorLoader, taken from GetCursorLoader, plus a
 * file-name parameter into a Cursor.
 */
using System.IO;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Data;
using System;

namespace PbResource
{
    public class CursorLoader
    {

        /// <summary>
        /// Builds the manifest name by prefixing the file name, so "wait.cur" becomes
        /// "PbResource.Cursor.wait.cur", and closes the resource stream once the Cursor is
        /// constructed. Only IOException becomes a null result; other exceptions propagate.
        /// </summary>
        public Cursor GetSource(string fileName)
        {
            
            try
            {
                Assembly assem;
                assem = Assembly.GetExecutingAssembly();
                string fnam = "PbResource.Cursor." + fileName;
                Stream ms = assem.GetManifestResourceStream(fnam);
                Cursor cursor = new Cursor(ms);
                ms.Close();
                ms.Dispose();
                return cursor;
            }
            catch (IOException)
            {
                
                return null;
            }

        }

        public Stream GetCursorStream(string fileName)
        {
            Assembly assem;
            assem = Assembly.GetExecutingAssembly();
            string fnam = "PbResource.Cursor." + fileName;
            Stream stream = assem.GetManifestResourceStream(fnam);
            // The whole resource is copied into a byte array sized from the stream length, so the
            // returned MemoryStream stays usable after the resource stream is closed below.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, Convert.ToInt32(stream.Length));
            MemoryStream result = new MemoryStream(bytes);
            stream.Close();
            stream.Dispose();
            return result;            
        }

        /// <summary>
        /// Returns the instance itself so a binding path can pass the loader as the value to
        /// CursorLoaderConverter.
        /// </summary>
        public CursorLoader GetCursorLoader
        {
            get
            {
                return this;
            }
        }
    }

    public class CursorLoaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringPara = parameter as string;

            // The cast throws InvalidCastException when the bound value is not a CursorLoader; the
            // parameter must be the cursor file name.
            CursorLoader module = (CursorLoader)value;

            if (stringPara != null)
            {
                return (module.GetSource(stringPara));
            }
            else
            {
                throw new ArgumentException("parameter not a Cursor");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
