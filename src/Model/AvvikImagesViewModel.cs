namespace SysaVia.Model
{
    /// <summary>
    /// One photo of a deviation report shaped for transfer; Imagebinary is the Base64 of
    /// AvvikImages.Image.
    /// </summary>
    public class AvvikImagesViewModel
    {
        public string Imagetitle { get; set; }
        public string Imagebinary { get; set; }
        public string Imagenote { get; set; }
    }
}
