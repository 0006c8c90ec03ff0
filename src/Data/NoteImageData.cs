/*
 * Reads and deletes note image rows through the shared SQLite connection, and turns them into view
 * models that carry the image bytes as Base64 text. Lookups go either by the owning note (NoteId)
 * or by the image's own ImageId. The view-model builders call the lookup methods below rather than
 * querying directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;
using SQLite;
using static SysaVia.Data.DbContext;

namespace SysaVia.Data
{
    public static class NoteImageData
    {
        /// <summary>
        /// Returns every image row whose NoteId matches; a note with no images gives an empty list.
        /// </summary>
        public static List<NoteImages> GetNoteImages(int noteId)
        {
            return connection.Table<NoteImages>().Where(x => x.NoteId == noteId).ToList();
        }
        /// <summary>
        /// Looks up one image by its ImageId and returns null when no row matches.
        /// </summary>
        public static NoteImages GetNoteImage(int id)
        {
            return connection.Table<NoteImages>().Where(x => x.ImageId == id).FirstOrDefault();
        }
        public static string GetNoteImageTitle(int id)
        {
            var image = connection.Table<NoteImages>().Where(x => x.ImageId == id).FirstOrDefault();
            return image.Imagetitle;
        }

        /// <summary>
        /// Orders by ImageId from highest down before taking top rows, so with ids 1 to 5 and top 2
        /// the result is [5, 4].
        /// </summary>
        public static List<int> GetAllNoteImageIds(int top)
        {
            List<int> list = new List<int>();
            foreach (var item in connection.Table<NoteImages>().OrderByDescending(x => x.ImageId).Take(top).ToList())
            {
                list.Add(item.ImageId);
            }
            return list;
        }

        public static List<int> GetNoteImageIds(int noteId)
        {
            List<int> list = new List<int>();

            foreach (var item in connection.Table<NoteImages>().Where(x => x.NoteId == noteId).ToList())
            {
                list.Add(item.ImageId);
            }
            return list;
        }

        public static void Delete(NoteImages image)
        {
            connection.Delete(image);
        }

        /// <summary>
        /// Removes all images of a note in one parameterised statement, with noteid bound to the ?
        /// placeholder, instead of loading and deleting rows one by one.
        /// </summary>
        public static void DeleteImages(int noteid)
        {
            connection.Execute("DELETE FROM NoteImages WHERE NoteId = ?", noteid);
        }

        /// <summary>
        /// Builds one view model per image of the note, in the order GetNoteImages returns them,
        /// encoding the raw Image bytes as Base64 text.
        /// </summary>
        public static List<NoteImagesViewModel> GetNoteImagesViewModel(int note_id)
        {
            List<NoteImages> noteImages = NoteImageData.GetNoteImages(note_id);
            List<NoteImagesViewModel> vmList = new List<NoteImagesViewModel>();
            foreach (NoteImages ni in noteImages)
            {
                NoteImagesViewModel vm = new NoteImagesViewModel();
                vm.imagebinary = Convert.ToBase64String(ni.Image);
                vm.imagenote = ni.Imagenote;
                vm.imagetitle = ni.Imagetitle;
                vmList.Add(vm);
            }
            return vmList;
        }

        /// <summary>
        /// Wraps a single image in a one-element list, so callers get the same list shape as from
        /// GetNoteImagesViewModel.
        /// </summary>
        public static List<NoteImagesViewModel> GetNoteImageViewModel(int noteImageId)
        {
            NoteImages image = NoteImageData.GetNoteImage(noteImageId);
            List<NoteImagesViewModel> vmList = new List<NoteImagesViewModel>();
            NoteImagesViewModel vm = new NoteImagesViewModel()
            {
                imagebinary = Convert.ToBase64String(image.Image),
                imagenote = image.Imagenote,
                imagetitle = image.Imagetitle,
            };
            vmList.Add(vm);

            return vmList;
        }

        public static int ImageCount(int id)
        {
            return connection.Table<NoteImages>().Where(x => x.NoteId == id).Count();
        }
    }
}
