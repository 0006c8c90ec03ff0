/*
 * Attaches a solid-colour photo of known size to a note and another to a deviation report through
 * the phone. It then decodes the stored bytes with SkiaSharp to check that size and colour
 * survived. Afterwards it opens the two Settings screens that list local images, checking the
 * thumbnail size, the title and the full-screen view of each. The size string returned by
 * StoredPhoto links the stored image to what the full-screen view shows.
 */
using SkiaSharp;
using SysaVia.Data;

namespace SysaVia.Tests
{
    /// <summary>The Settings cards' local images screens (LocalImagesActivity, LocalImagesAvvik) and the full-screen photo.</summary>
    public class LocalImagesTests : PhoneTest
    {
        /// <summary>Asserts the stored bytes are the photo of that size and colour; returns "WxH".</summary>
        static string StoredPhoto(byte[] bytes, int width, int height, SKColor colour)
        {
            // The decoded bitmap is disposed when the method ends.
            using var stored = SKBitmap.Decode(bytes);
            // The stored image must keep the photo's exact dimensions, e.g. 40x30.
            Assert.Equal((width, height), (stored.Width, stored.Height));
            // Samples the centre pixel; for 40x30 that is (20, 15).
            var pixel = stored.GetPixel(width / 2, height / 2);
            // Allows each channel to differ by less than 8 so that small colour shifts from lossy
            // encoding still pass.
            Assert.True(Math.Abs(pixel.Red - colour.Red) < 8 && Math.Abs(pixel.Green - colour.Green) < 8 && Math.Abs(pixel.Blue - colour.Blue) < 8, $"pixel {pixel}");
            // Returns "40x30" style text, the same form the full-screen view prints.
            return $"{width}x{height}";
        }

        [Fact]
        public void NotePhotoAndDeviationPhoto_ListedWithTitle_OpenFullScreen()
        {
            string notePhoto = Photo("note.jpg", 40, 30, SKColors.Red);
            string avvikPhoto = Photo("avvik.jpg", 30, 50, SKColors.Blue);
            LogInOnPhone();

            // The single-image view of each photo opens it full screen too.
            Run("menu nav_addnote", "tap noteAdd_addPhotoButton", $"image {notePhoto}", "dialog Ok",
                "tap imageview", "dialog Ok", "type image_title Taket", "tap imageview#1");
            // The full-screen view shows the photo at its stored size, not a thumbnail size.
            Assert.Contains("fullscreenPhotoImage ImageView (photo 40x30)", Screen);
            Run("back", "menu save", "type text_noteTitle Befaring", "menu save_note");
            Run("menu nav_addavvik", "tap relativelayoutAnmarkningAdd_text_Camera", $"image {avvikPhoto}",
                "tap imageview", "type image_title Stige", "tap imageview#1");
            Assert.Contains("fullscreenPhotoImage ImageView (photo 30x50)", Screen);
            Run("back", "menu save", "type edittextAddAvvikFragmentTitle Løs stige", "menu menu_avvik_save");

            // Exactly one note image may be stored, and its title must be the one typed.
            int noteImageId = Assert.Single(NoteImageData.GetAllNoteImageIds(50));
            Assert.Equal("Taket", NoteImageData.GetNoteImageTitle(noteImageId));
            string noteSize = StoredPhoto(NoteImageData.GetNoteImage(noteImageId).Image, 40, 30, SKColors.Red);
            int avvikImageId = Assert.Single(AvvikImageData.GetAllAvvikImageIds(50));
            Assert.Equal("Stige", AvvikImageData.GetAvvikImageTitle(avvikImageId));
            string avvikSize = StoredPhoto(AvvikImageData.GetAvvikImage(avvikImageId).Image, 30, 50, SKColors.Blue);

            Run("menu nav_settings", "tap settings_local_hantering_images");
            Assert.StartsWith("== LocalImagesActivity", Screen);
            Assert.Contains("title: Bilder i notater\n", Screen);
            Assert.Contains("localImagesRecyclerView RecyclerView (1 rows)", Screen);
            // The thumbnail keeps the photo's aspect ratio: 40x30 scales to 300x225.
            Assert.Contains("localImagesItemImage ImageView (photo 300x225)", Screen);
            Assert.Contains("localImagesItemTitle TextView \"Taket\"", Screen);
            Run("tap localImagesItem");
            Assert.StartsWith("== FullscreenPhotoActivity", Screen);
            Assert.Contains($"fullscreenPhotoImage ImageView (photo {noteSize})", Screen);
            // Back from the full-screen photo returns to the list it came from.
            Assert.StartsWith("== LocalImagesActivity", Run("back"));

            // Back to Settings first, then into the deviation images list.
            Run("back", "tap settings_local_avvik_images");
            Assert.StartsWith("== LocalImagesAvvik", Screen);
            Assert.Contains("title: Bilder i avvik\n", Screen);
            Assert.Contains("localImagesRecyclerView RecyclerView (1 rows)", Screen);
            // 30x50 scales to 180x300, again keeping the aspect ratio.
            Assert.Contains("localImagesItemImage ImageView (photo 180x300)", Screen);
            Assert.Contains("localImagesItemTitle TextView \"Stige\"", Screen);
            Run("tap localImagesItem");
            Assert.StartsWith("== FullscreenPhotoActivity", Screen);
            Assert.Contains($"fullscreenPhotoImage ImageView (photo {avvikSize})", Screen);
            Assert.StartsWith("== LocalImagesAvvik", Run("back"));
        }

        [Fact]
        public void NoPhotos_BothScreensSaySo()
        {
            LogInOnPhone();

            Run("menu nav_settings", "tap settings_local_hantering_images");
            // With no images the empty message shows and the list has zero rows.
            Assert.Contains("localImagesEmpty TextView \"Ingen bilder er lagret på telefonen.\"", Screen);
            Assert.Contains("localImagesRecyclerView RecyclerView (0 rows)", Screen);

            Run("back", "tap settings_local_avvik_images");
            Assert.StartsWith("== LocalImagesAvvik", Screen);
            Assert.Contains("localImagesEmpty TextView \"Ingen bilder er lagret på telefonen.\"", Screen);
        }
    }
}
