/*
 * Turns a fixed set of drawable resources into android.resource URIs and offers them, with their
 * labels, next to images from local storage. SetImageFromUri falls back to the first built-in
 * image when a path is null, cannot be parsed, or loads no drawable. ResizeImage scales a bitmap
 * to fit within a maximum edge while keeping its aspect ratio.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Widget;
using Uri = Android.Net.Uri;

namespace PritaRen.UI.Common
{
    public static class ImageHelpers
    {
        #region Public Methods

        /// <summary>
        /// Returns the URI that was actually shown, which may be the default, so the caller can
        /// store what is displayed.
        /// </summary>
        public static Android.Net.Uri SetImageFromUri(ImageView view, string uriPath)
        {
            Android.Net.Uri uri = null;

            if (uriPath != null)
            {
                try
                {
                    uri = Android.Net.Uri.Parse(uriPath);
                }
                catch
                {
                    uri = null;
                }
            }

            if (uri == null)
            {
                // A null path or a parse failure both end up here.
                uri = ImageHelpers.GetDefaultImageUri(view.Context);
            }

            view.SetImageURI(uri);

            if (view.Drawable == null)
            {
                // If we can not load the saved image, switch back to the default
                uri = ImageHelpers.GetDefaultImageUri(view.Context);
                view.SetImageURI(uri);
            }

            return uri;
        }

        public static Uri GetDefaultImageUri(Context context)
        {
            // The first row of _IMAGES is the default image.
            return ResolveUri(context, _IMAGES[0, 0]);
        }

        public static List<Tuple<Uri, string>> GetResources(Context context)
        {
            var resourceUris = new List<Tuple<Uri, string>>();

            // GetUpperBound(0) is the last row index, hence <=. Built-in images come first in the
            // list, then storage images.
            for (var i = 0; i <= _IMAGES.GetUpperBound(0); ++i)
            {
                resourceUris.Add(
                    new Tuple<Uri, string>(
                        ResolveUri(context, _IMAGES[i, 0]),
                        context.Resources.GetString(_IMAGES[i, 1])
                    )
                );
            }

            // Storage returns (name, URI) pairs; they are swapped below to match the (URI, label)
            // order of the built-in entries.
            var storageImages = Storage.ListAllImagesInLocalStorage(context);
            foreach (var storageImage in storageImages)
            {
                resourceUris.Add(
                    new Tuple<Uri, string>(
                        storageImage.Item2,
                        storageImage.Item1
                    )
                );
            }

            return resourceUris;
        }

        public static Uri ResolveUri(Context context, int imageId)
        {
            var resources = context.Resources;
            return Android.Net.Uri.Parse(
                "android.resource://" + resources.GetResourcePackageName(imageId) + "/" +
                resources.GetResourceTypeName(imageId) + "/" + resources.GetResourceEntryName(imageId)
            );
        }

        /// <summary>
        /// Resizes the image for transfer over bluetooth line.
        /// </summary>
        /// <returns>The image.</returns>
        /// <param name="realImage">Real image.</param>
        /// <param name="maxImageSize">Max image size.</param>
        /// <param name="filter">If set to <c>true</c> filter.</param>
        public static Bitmap ResizeImage(Bitmap realImage, float maxImageSize, bool filter)
        {
            // Example: an 800x400 image with max 200 gives ratio min(0.25, 0.5) = 0.25, so
            // 200x100. A smaller image gets a ratio above 1 and is enlarged.
            float ratio = Math.Min(maxImageSize / realImage.Width, maxImageSize / realImage.Height);

            int width = (int)Math.Round(ratio * realImage.Width);
            int height = (int)Math.Round(ratio * realImage.Height);

            return Bitmap.CreateScaledBitmap(realImage, width, height, filter);
        }
        #endregion

        #region Private Static Members

        /// <summary>
        /// Each row pairs a drawable id with the string resource id used as its label.
        /// </summary>
        private static readonly int[,] _IMAGES = {
            {Resource.Drawable.awd, Resource.String.BuggyImg},
            {Resource.Drawable.Rtr_4wd, Resource.String.Rtr_4wd},
            {Resource.Drawable.Rtr_Mrc_Man, Resource.String.Rtr_Mrc_Man},
            {Resource.Drawable.Buggy_Rev1, Resource.String.Buggy_Rev1},
            {Resource.Drawable.Buggy_Rev2, Resource.String.Buggy_Rev2},
            {Resource.Drawable.Buggy_Rev3, Resource.String.Buggy_Rev3}
        };

        #endregion
    }
}
