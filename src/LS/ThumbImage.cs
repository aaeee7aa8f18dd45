using System;
using System.Web;
using System.Collections;
using System.IO;
using System.Resources;
using System.Drawing.Drawing2D;
using System.Globalization;
namespace LS
{
    public static class ThumbImage
    {
        /// <summary>
        /// Generates a thumbnail of imagefile, and checks/captures if it was generated in the past for this session
        /// </summary>
        public static void Makethumbnail(string filename, string defaultImage, int thumbsize)
        {
            System.Drawing.Size ThumbSize = default(System.Drawing.Size);
            System.Drawing.Image Original = null;
            System.Drawing.Bitmap Thumb = null;

            // Prevent Using MS ASP Form
            HttpContext.Current.Response.Clear();
            // Session["Thumbnails"] must already hold a Hashtable before this is called. The
            // response is cleared first so the JPEG bytes are the only body sent.
            HttpContext.Current.Response.ContentType = "image/jpeg";

            // Check if file for thumbnail exists
            if (!File.Exists(filename))
                filename = defaultImage;

            // Declare Value for Setting Thumbnail Quality
            int quality = 100;

            // Declare JPEG MIME Type
            System.Drawing.Imaging.ImageCodecInfo mimetype = Codecinfo("image/jpeg");

            // Declare EncoderParameters Using 1 Element
            System.Drawing.Imaging.EncoderParameters eparams = new System.Drawing.Imaging.EncoderParameters(1);

            // Initialize quality Parameter Using Long Interger
            System.Drawing.Imaging.EncoderParameter qualityparam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);

            // Add Quality Parameter to EncoderParameters
            eparams.Param[0] = qualityparam;

            // Check if thumbnail exists in Session
            if (((System.Collections.Hashtable)HttpContext.Current.Session["Thumbnails"]).ContainsKey(filename.ToLowerInvariant() + "-" + thumbsize.ToString(CultureInfo.InvariantCulture)))
            {
                // Thumbnail exists in Session, Convert to Object and Display
                System.Drawing.Bitmap OBJ_Bitmap = (System.Drawing.Bitmap)((System.Collections.Hashtable)HttpContext.Current.Session["Thumbnails"])[filename.ToLowerInvariant() + "-" + thumbsize.ToString(CultureInfo.InvariantCulture)];
                // The key is the lowercased path plus the size, for example "c:\img\a.jpg-120", so
                // paths differing only in case share one cached bitmap. A missing file is cached
                // under the default image's path.
                OBJ_Bitmap.Save(HttpContext.Current.Response.OutputStream, mimetype, eparams);
            }
            else
            {
                // Thumbnail wasn't created in this session. Load Actual Image
                Original = System.Drawing.Image.FromFile(filename);
                ThumbSize = GetThumbnailSize(Original.Width, Original.Height, thumbsize);
                // Create Bitmap and Graphics Object
                Thumb = new System.Drawing.Bitmap(ThumbSize.Width, ThumbSize.Height);
                System.Drawing.Graphics Graph = System.Drawing.Graphics.FromImage(Thumb);
                // Set Compositing Modes
                Graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                Graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                Graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                Graph.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                // Draw Image with New Size
                Graph.DrawImage(Original, 0, 0, Thumb.Width, Thumb.Height);
                // Free Up Memory
                Original.Dispose();
                Original = null;
                // Store thumbnail in session
                ((System.Collections.Hashtable)HttpContext.Current.Session["Thumbnails"]).Add(filename.ToLowerInvariant() + "-" + thumbsize.ToString(CultureInfo.InvariantCulture), Thumb);
                // Save Thumbnail
                Thumb.Save(HttpContext.Current.Response.OutputStream, mimetype, eparams);
                // Thumb is not disposed because the session table keeps it for later requests;
                // only the Graphics object is released.
                Graph.Dispose();
                Graph = null;
            }
            // Free Up Memory
            eparams.Dispose();
            eparams = null;
            qualityparam.Dispose();
            qualityparam = null;
        }

        /// <summary>
        /// Calculates size of thumbnail
        /// </summary>
        private static System.Drawing.Size GetThumbnailSize(int OriginalWidth, int OriginalHeight, int TargetHeight)
        {
            // Return Value
            System.Drawing.Size ThumbSize = new System.Drawing.Size();

            // Our Temporary Variable
            decimal Factor = new decimal(0);

            if (OriginalHeight > OriginalWidth)
            {
                // The longer side is scaled to TargetHeight, and the other side keeps the aspect
                // ratio.
                Factor = (decimal)TargetHeight / (decimal)OriginalHeight;
            }
            else
            {
                // If Width > Height, or Width = Height
                Factor = (decimal)TargetHeight / (decimal)OriginalWidth;
            }

            // Example: 800x600 with a target of 120 gives factor 0.15 and a 120x90 thumbnail.
            // Convert.ToInt32 rounds halves to even, and a side that rounds to 0 makes the Bitmap
            // constructor throw. A 0x0 image divides by zero.
            ThumbSize = new System.Drawing.Size((Convert.ToInt32((decimal)OriginalWidth * Factor)), (Convert.ToInt32((decimal)OriginalHeight * Factor)));
            return ThumbSize;
        }
        /// <summary>
        /// Returns the first mime info that matches the parsed mimetype
        /// </summary>
        private static System.Drawing.Imaging.ImageCodecInfo Codecinfo(string mimeType)
        {
            // Get Array Of Built-In Image Encoders
            System.Drawing.Imaging.ImageCodecInfo[] Codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            // Loop Through Array
            foreach (System.Drawing.Imaging.ImageCodecInfo ici in Codecs)
            {
                // Compare Mime Types
                if (ici.MimeType.ToLowerInvariant() == mimeType.ToLowerInvariant())
                    return ici;
            }
            // Return Null Reference
            return null;
        }
    }
}
