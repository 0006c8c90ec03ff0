/*
 * Gets images for a fragment from the gallery or the camera, and turns picked images into scaled,
 * upright JPEG bytes. A camera capture goes through PrepareForPhoto, which handles the camera
 * permission and an info message, and then TakePhoto, which creates the target file and starts the
 * camera app. After the capture, ScanLocalImage either hands the file to the media scanner or
 * deletes it. The target file is held in the static imagefile, shared by every instance and
 * cleared by each constructor, so no other MediaHelper may be created between the capture and the
 * scan.
 */
using Android.Support.V4.App;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Graphics;
using Android.Content;
using Java.IO;
using Android.Media;
using System.IO;
using System.Collections.Generic;
using Android.Support.V4.Content;
using SysaVia.Data;
using Android.Util;
using File = Java.IO.File;

namespace SysaVia.Droid.Helpers
{
    public class MediaHelper
    {
        Android.App.Activity owner;
        /// <summary>
        /// The gallery and camera intents are started from this fragment, so their results are
        /// delivered to it.
        /// </summary>
        Fragment owner_fragment;
        
        public static File imagefile { get; set; }

        public MediaHelper(Android.App.Activity owner, Fragment owner_fragment)
        {
            this.owner = owner;
            this.owner_fragment = owner_fragment;

            imagefile = null;
        }

        public void PickFromGallery()
        {
            Intent intent = new Intent();
            intent.SetType("image/*");
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
            {
                // From API 18 the picker may return several images.
                intent.PutExtra(Intent.ExtraAllowMultiple, true);
            }
            intent.SetAction(Intent.ActionGetContent);
            owner_fragment.StartActivityForResult(Intent.CreateChooser(intent, owner_fragment.GetString(Resource.String.select_photo)), RequestCode.Gallery);
        }

        public void PrepareForPhoto()
        {
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                if (ContextCompat.CheckSelfPermission(owner, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Denied)
                {
                    // When ShowInfomessage returns false, the permission is requested straight
                    // away; otherwise the request waits for OnInfoessageOkClick_api23.
                    if(AlertHelper.ShowInfomessage(owner, Resource.String.attention, Resource.String.aquire_camera_rights, Messagecodes.UseCamera, OnInfoessageOkClick_api23) == false)
                    {
                        ActivityCompat.RequestPermissions(owner, new string[] { Android.Manifest.Permission.Camera }, RequestCode.Camera);
                    }
                    
                }
                else
                {
                    TakePhoto();
                }
            }
            else
            {
                // Below API 23 the permission is granted at install, so only the warning is shown;
                // TakePhoto runs either directly or from OnInfomessageOkClick.
                if(AlertHelper.ShowInfomessage(owner, Resource.String.attention, Resource.String.show_CAMERA_WARNING, Messagecodes.UseCamera, OnInfomessageOkClick) == false)
                    TakePhoto();
            }
        }

        private void OnInfoessageOkClick_api23(object sender, DialogClickEventArgs e)
        {
            ActivityCompat.RequestPermissions(owner, new string[] { Android.Manifest.Permission.Camera }, RequestCode.Camera);
        }

        private void OnInfomessageOkClick(object sender, DialogClickEventArgs e)
        {
            TakePhoto();
        }

        public void TakePhoto()
        {
            if (IsThereAnAppToTakePictures())
            {
                string filename = Path.GetRandomFileName() + ".jpg";
                // With KeepImages, the photo goes to a named subfolder of the shared Pictures
                // directory, which ScanLocalImage later publishes; otherwise it is a temp file in
                // the app's own Pictures folder, which ScanLocalImage deletes.
                if (SettingsData.GetSettings().KeepImages)
                {
                    string externalStoragePictures = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).AbsolutePath, owner.GetString(Resource.String.image_path));
                    // The folder File is built first only to create the directories; imagefile is
                    // then replaced by the file inside that folder.
                    imagefile = new File(externalStoragePictures);
                    imagefile.Mkdirs();
                    imagefile = new File(externalStoragePictures, filename);
                }
                else
                {
                    File dir = owner.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
                    // CreateTempFile uses the random name as a prefix and appends digits and the
                    // ".jpg" suffix, so the final name carries ".jpg" twice.
                    imagefile = File.CreateTempFile(filename, ".jpg", dir);
                }
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                if (intent.ResolveActivity(owner.PackageManager) != null && imagefile != null)
                {
                    Uri imageuri;
                    if (Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.N)
                    {
                        imageuri = Uri.FromFile(imagefile);
                    }
                    else
                    {
                        imageuri = FileProvider.GetUriForFile(owner, "no.qualeria.sysavia.fileprovider", imagefile);
                    }
                    intent.PutExtra(MediaStore.ExtraOutput, imageuri);
                    owner_fragment.StartActivityForResult(intent, RequestCode.Camera);
                }
            }
        }

        private bool IsThereAnAppToTakePictures()
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            IList<Android.Content.PM.ResolveInfo> availableActivities = owner.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null && availableActivities.Count > 0;
        }

        /// <summary>
        /// Called after a capture: a kept photo is announced to the media scanner so galleries list
        /// it, and a temp photo is deleted. In both cases imagefile itself keeps its value.
        /// </summary>
        public void ScanLocalImage()
        {
            if (SettingsData.GetSettings().KeepImages && imagefile != null)
            {
                Android.Content.Intent mediaScanIntent = new Android.Content.Intent(Android.Content.Intent.ActionMediaScannerScanFile);
                Android.Net.Uri contentUri = Android.Net.Uri.FromFile(imagefile);
                mediaScanIntent.SetData(contentUri);
                owner.SendBroadcast(mediaScanIntent);
            }
            else
            {
                if (imagefile != null)
                {
                    imagefile.Delete();
                }
            }
        }

        /// <summary>
        /// Opens the image at the URI three times (for bounds, pixels and EXIF), scales it down,
        /// turns it upright from its EXIF orientation and returns it as JPEG at quality 85. The
        /// decoded bitmap is recycled before returning.
        /// </summary>
        public byte[] ResizeImage(Android.Net.Uri item)
        {
            // InJustDecodeBounds fills OutWidth and OutHeight without allocating pixels.
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            using (Stream input = owner.ContentResolver.OpenInputStream(item))
            {
                BitmapFactory.DecodeStream(input, null, options);
            }

            int actualwidth = options.OutWidth;
            int actualheight = options.OutHeight;
            options.InJustDecodeBounds = false;
            // The sample size targets 1024x768 for landscape and 768x1024 for portrait. For
            // example, 4032x3024 gives max(3, 3) = 3, which the decoder rounds down to the power
            // of two 2, so it decodes at 2016x1512. Images smaller than the target give 0 and
            // decode at full size.
            if (actualwidth > actualheight)
            {
                options.InSampleSize = System.Math.Max(actualwidth / 1024, actualheight / 768);
            }
            else
            {
                options.InSampleSize = System.Math.Max(actualwidth / 768, actualheight / 1024);
            }

            Bitmap bmp;
            using (Stream input = owner.ContentResolver.OpenInputStream(item))
            {
                bmp = BitmapFactory.DecodeStream(input, null, options);
            }
            ExifInterface exif;
            // The stream constructor exists from API 24; before that the orientation is read from
            // a file, and the path of a content URI is no file, so the image is copied to one.
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
            {
                using (Stream input = owner.ContentResolver.OpenInputStream(item))
                {
                    exif = new ExifInterface(input);
                }
            }
            else
            {
                File copy = File.CreateTempFile("exif", ".jpg", owner.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures));
                using (Stream input = owner.ContentResolver.OpenInputStream(item))
                using (Stream output = System.IO.File.Create(copy.AbsolutePath))
                {
                    input.CopyTo(output);
                }
                exif = new ExifInterface(copy.AbsolutePath);
                copy.Delete();
            }

            Orientation orientation = (Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
            Matrix matrix = new Matrix();
            // Only the three plain rotations set the matrix; any other non-normal value still
            // copies the bitmap through an identity matrix.
            if (orientation != Orientation.Normal && orientation != Orientation.Undefined)
            {
                if (orientation == Orientation.Rotate90)
                {
                    matrix.SetRotate(90);
                }
                else if (orientation == Orientation.Rotate180)
                {
                    matrix.SetRotate(180);
                }
                else if (orientation == Orientation.Rotate270)
                {
                    matrix.SetRotate(270);
                }
                // Rotating by 90 or 270 degrees swaps the width and height of the new bitmap.
                bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, false);
            }
            MemoryStream stream = new MemoryStream();

            bmp.Compress(Bitmap.CompressFormat.Jpeg, 85, stream);
            byte[] jpeg = stream.ToArray();
            stream.Flush();

            bmp.Recycle();
            bmp = null;

            return jpeg;
        }

    }
}
