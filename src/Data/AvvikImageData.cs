/*
 * Reads and deletes rows of the AvvikImages table through the shared DbContext connection, by
 * image id, by owning AvvikId or as a whole, and turns image rows into view models whose bytes
 * become Base64 text. Every method needs DbContext.SetSQLiteConnection to have run first, because
 * the connection field stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;
using SQLite;

namespace SysaVia.Data
{
    public static class AvvikImageData
    {
        public static List<int> GetAvvikImageIds(int avvikId)
        {
            List<int> imageIds = new List<int>();
            // sqlite-net turns the Where into a SQL filter, so only this avvik's rows are loaded.
            // No order is set, and an unknown avvikId gives an empty list.
            List<AvvikImages> images = DbContext.connection.Table<AvvikImages>().Where(x => x.AvvikId == avvikId).ToList();
            foreach (var image in images)
            {
                imageIds.Add(image.ImageId);
            }
            return imageIds;
        }

        public static List<int> GetAllAvvikImageIds(int top)
        {
            List<int> imageIds = new List<int>();
            // Highest ids come first: with ids 1 to 10 and top 3 the result is 10, 9, 8. With
            // fewer rows than top, all of them are returned.
            List<AvvikImages> images = DbContext.connection.Table<AvvikImages>().OrderByDescending(x => x.ImageId).Take(top).ToList();
            foreach (var image in images)
            {
                imageIds.Add(image.ImageId);
            }
            return imageIds;
        }

        public static AvvikImages GetAvvikImage(int id)
        {
            // Returns null when no row has this id.
            return DbContext.connection.Table<AvvikImages>().FirstOrDefault(x => x.ImageId == id);
        }

        public static void Delete(AvvikImages image)
        {
            // sqlite-net deletes by the primary key of the passed object, so only that key has to
            // match a stored row.
            DbContext.connection.Delete(image);
        }

        public static string GetAvvikImageTitle(int id)
        {
            // Unlike GetAvvikImage, a missing id is not returned as null here: reading Imagetitle
            // from the null row throws.
            return DbContext.connection.Table<AvvikImages>().FirstOrDefault(x => x.ImageId == id).Imagetitle;
        }

        public static List<AvvikImages> GetAvvikImages()
        {
            return DbContext.connection.Table<AvvikImages>().ToList();
        }

        public static List<AvvikImages> GetAvvikImages(int avvikId)
        {
            return DbContext.connection.Table<AvvikImages>().Where(x => x.AvvikId == avvikId).ToList();
        }

        /// <summary>
        /// Each image's bytes are sent as Base64 text, so the payload is about a third larger than
        /// the stored blob.
        /// </summary>
        public static List<AvvikImagesViewModel> GetAvvikImagesViewModel(int avvikId)
        {
            List<AvvikImages> images = GetAvvikImages(avvikId);
            List<AvvikImagesViewModel> imagesViewModel = new List<AvvikImagesViewModel>();
            foreach (var item in images)
            {
                AvvikImagesViewModel imagesModel = new AvvikImagesViewModel();
                // Convert.ToBase64String throws if Image is null. ImageId and AvvikId are not
                // copied, so the view model cannot be traced back to its row.
                imagesModel.Imagebinary = Convert.ToBase64String(item.Image);
                imagesModel.Imagenote = item.Imagenote;
                imagesModel.Imagetitle = item.Imagetitle;
                imagesViewModel.Add(imagesModel);
            }
            return imagesViewModel;
        }

        /// <summary>
        /// The list always holds exactly one element, and an unknown image id throws.
        /// </summary>
        public static List<AvvikImagesViewModel> GetAvvikImageViewModel(int imageId)
        {
            AvvikImages image = GetAvvikImage(imageId);
            List<AvvikImagesViewModel> imagesViewModel = new List<AvvikImagesViewModel>();
            AvvikImagesViewModel imagesModel = new AvvikImagesViewModel();
            imagesModel.Imagebinary = Convert.ToBase64String(image.Image);
            imagesModel.Imagenote = image.Imagenote;
            imagesModel.Imagetitle = image.Imagetitle;
            imagesViewModel.Add(imagesModel);

            return imagesViewModel;
        }

        public static int ImageCount(int id)
        {
            return DbContext.connection.Table<AvvikImages>().Count(x => x.AvvikId == id);
        }

        public static void DeleteImages(int AvvikId)
        {            
            // The ? placeholder binds AvvikId as a parameter, and one statement removes all of
            // that avvik's images without loading them first.
            DbContext.connection.Execute("DELETE FROM AvvikImages WHERE AvvikId = ?", AvvikId);
        }
    }
}
