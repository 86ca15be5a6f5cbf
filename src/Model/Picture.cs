/*
 * A persistent image, stored through ImageValueConverter, with a fallback to a built-in picture.
 */
using System.Drawing;
using DevExpress.Xpo;
using DevExpress.Utils;


namespace ZalbeDex.UploadMeterData.Model
{
    public class Picture : XPObject
    {
        public const string DefaultUserPic = "ZalbeDex.UploadMeterData.Resources.Unknown-user.png";
        public Picture(Session uow) : base(uow) { }

        Image imageCore;
        /// <summary>
        /// The converter turns the Image into a storable value and back.
        /// </summary>
        [ValueConverter(typeof(ImageValueConverter))]
        public Image Image
        {
            get { return imageCore; }
            set { SetPropertyValue(nameof(Image), ref imageCore, value); }
        }

        /// <summary>
        /// Returns the stored image or, when none is set, a new image built from the embedded
        /// DefaultUserPic resource in this assembly.
        /// </summary>
        public Image GetImage()
        {
            return Image ?? ResourceImageHelperCore.CreateImageFromResourcesEx(DefaultUserPic, typeof(Picture).Assembly);
        }
    }
}
