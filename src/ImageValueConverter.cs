/*
 * XPO value converter that stores an image as a byte array through System.Drawing's ImageConverter
 * and rebuilds it on load; a null value passes through unchanged in both directions.
 */
using DevExpress.Xpo.Metadata;
using System;
using System.Drawing;

namespace ZalbeDex.UploadMeterData
{
    public class ImageValueConverter : ValueConverter
    {
        public override Type StorageType { get { return typeof(byte[]); } }
        public override object ConvertToStorageType(object value)
        {
            if (value == null) return null;
            var converter = new ImageConverter();
            // Passing byte[] as the target type asks ImageConverter for the image's encoded bytes.
            return converter.ConvertTo(value, StorageType);
        }
        public override object ConvertFromStorageType(object value)
        {
            if (value == null) return null;
            var converter = new ImageConverter();
            return converter.ConvertFrom(value);
        }
    }
}
