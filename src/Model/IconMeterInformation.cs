/*
 * A meter description with a bitmap icon. The constructor passes each field of an existing
 * MeterInformation to the base constructor, and Icon builds a new Bitmap from the resource path
 * each time it is read.
 */
using System;
using System.Drawing;
using ZalbeDex.UploadMeterData.Data;


namespace ZalbeDex.UploadMeterData.Model
{
	public class IconMeterInformation :MeterInformation
	{
		public Bitmap Icon {
			get {
                // Any failure loading IconPath, such as a missing file, falls back to the default
                // icon; a failure there is not caught.
                try
                {
                    return new Bitmap(AppConfig.Instance.BuildResourcePath(IconPath));
                }
                catch (Exception)
                {
                    return new Bitmap(AppConfig.Instance.BuildResourcePath(AppConfig.Instance.BuildDefaultIconPath()));
                }
				 
			}
		}

		public IconMeterInformation (MeterInformation meterInformation):base( meterInformation.Code,
			meterInformation.Protocol,
            meterInformation.Name,
            meterInformation.NameMatch,
            meterInformation.Description,
			meterInformation.IconPath,
			meterInformation.LO,
            meterInformation.HI,
			meterInformation.SubLO,
			meterInformation.SubHI
		)
		{

		}
	}
}
